/*
 * One student's totals for one exam: marks, points, division and class and stream positions, with
 * the populations those positions count against.
 */
namespace ralvoria.Model
{
    public class ResultsSummaryModel
    {
        public int ID { get; set; }
        public string adm_no { get; set; }
        public string stud_name { get; set; }
        public int ExamID { get; set; }
        public int ExamClass { get; set; }
        public string ExamStream { get; set; }
        public int ExamTerm { get; set; }
        /// <summary>
        /// An int here but a string in ResultsModel, so matching the two needs a conversion.
        /// </summary>
        public int ExamYear { get; set; }
        public int? TotalMark { get; set; }
        public int? AverageMark { get; set; }
        public int? TotalPoints { get; set; }
        public string Division { get; set; }
        public int? ClassPosition { get; set; }
        public int? StreamPosition { get; set; }
        public int StreamPopulation { get; set; }
        public int ClassPopulation { get; set; }
    }
}
