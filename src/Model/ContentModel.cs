/*
 * Content record keyed by a string doid, with sub_code, owner, description, file name, a double
 * file_size and an upload timestamp.
 */
using System;

namespace ralvoria.Model
{
    class ContentModel
    {
        public string doid { get; set; }
        public string sub_code { get; set; }
        public string owner { get; set; }
        public string description { get; set; }
        public double file_size { get; set; }
        public string file_name { get; set; }
        public DateTime date_uploaded { get; set; }
    }
}
