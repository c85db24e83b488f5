/*
 * Notice record with an integer ID, title, text, a DateTime date, a status string and a
 * target_group string.
 */
using System;

namespace ralvoria.Model
{
    public class NoticeModel
    {
        public int ID { get; set; }
        public string notice_title { get; set; }
        public string notice_text { get; set; }
        public DateTime notice_date { get; set; }
        public string notice_status { get; set; }
        public string target_group { get; set; }
    }
}
