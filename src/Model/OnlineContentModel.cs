/*
 * Resource record in which every field, ID and date_posted included, is a string; date_posted
 * needs parsing for any date use.
 */
namespace ralvoria.Model
{
    class OnlineContentModel
    {
        public string ID { get; set; }
        public string title { get; set; }
        public string resource_type { get; set; }
        public string date_posted { get; set; }
        public string resource_link { get; set; }
        public string description { get; set; }
    }
}
