/*
 * Announcement record with title, text, author name and id, a date, an integer archive status and
 * a target category string.
 */
using System;

namespace ralvoria.Model
{
    class AnnouncementModel
    {
        public int id { get; set; }
        public string title { get; set; }
        public string text { get; set; }
        public string author { get; set; }
        public string authorid { get; set; }
        public DateTime dat { get; set; }
        public int archive_stat { get; set; }
        public string TargetCategory { get; set; }
    }
}
