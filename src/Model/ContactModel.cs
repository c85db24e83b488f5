/*
 * Contact entry with an integer ID and the name, title, phone and email as strings.
 */
namespace ralvoria.Model
{
    class ContactModel
    {
        public int ID { get; set; }
        public string contact_name { get; set; }
        public string contact_title { get; set; }
        public string contact_phone { get; set; }
        public string contact_email { get; set; }

    }
}
