/*
 * Job advert record with string ID, title, school, contacts, details and status, plus a DateTime
 * deadline.
 */
using System;

namespace ralvoria.Model
{
    class JobModel
    {
        public string ID { get; set; }
        public string advert_title { get; set; }
        public string school { get; set; }
        public DateTime deadline { get; set; }
        public string contacts { get; set; }
        public string details{ get; set; }
        public string job_status { get; set; }
    }
}
