/*
 * Subject keyed by sub_code, the same key ResultsModel and ContentModel carry, with name, status
 * and level strings.
 */
namespace ralvoria.Model
{
    class SubjectModel
    {
        public string sub_code { get; set; }
        public string sub_name { get; set; }
        public string status { get; set; }
        public string level { get; set; }
    }
}
