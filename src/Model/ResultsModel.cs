/*
 * One subject paper's result in one exam for one student: marks, grades, ratios, ranks and
 * comments, keyed by adm_no, term, year, class and stream.
 */
namespace ralvoria.Model
{
    public class ResultsModel
    {
        public int ID { get; set; }
        public string adm_no { get; set; }
        public int ExamTerm { get; set; }
        public string ExamYear { get; set; }
        public int ExamClass { get; set; }
        public string StreamID { get; set; }
        public string sub_code { get; set; }
        public string sub_name { get; set; }
        public int Paper { get; set; }
        /// <summary>
        /// Typed object, as are the exam marks, ratios, ranks and A-level fields below, so any of
        /// them may hold null or any type and need checking before a cast.
        /// </summary>
        public object Present { get; set; }
        public object Exam1 { get; set; }
        public object Exam2 { get; set; }
        public object Exam3 { get; set; }
        public object Exam100 { get; set; }
        public string ExamComment { get; set; }
        public string ExamGrade { get; set; }
        public object AlevelGrade { get; set; }
        public string TeacherInitials { get; set; }
        public object Exam1Ratio { get; set; }
        public object Exam2Ratio { get; set; }
        public object Exam3Ratio { get; set; }
        public object StreamsubjectRank { get; set; }
        public object ClasssubjectRank { get; set; }
        public int ExamID { get; set; }
        public int ExamScore { get; set; }
        /// <summary>
        /// Nullable, unlike ExamScore, so a missing grade value is told apart from zero.
        /// </summary>
        public int? ExamGradeValue { get; set; }
        public object AlevelGradeValue { get; set; }
        public string AComment { get; set; }
        public int CommentType { get; set; }
        public int RatioScore { get; set; }
    }
}
