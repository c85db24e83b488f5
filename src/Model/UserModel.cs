/*
 * User account record keyed by an integer user_id, with email, full names, phone, job, address and
 * password strings.
 */
namespace ralvoria.Model
{
    class UserModel
    {
        public int user_id { get; set; }
        public string user_email { get; set; }
        public string user_full_names { get; set; }
        public string user_phone { get; set; }
        public string user_job { get; set; }
        public string user_address { get; set; }
        public string user_password { get; set; }
    }
}
