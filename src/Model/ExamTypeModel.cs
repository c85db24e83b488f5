/*
 * Holds an exam ID and name, set only by the constructor and private to the class.
 */
namespace ralvoria.Model
{
    class ExamTypeModel
    {
        int ExamID { get; set; }
        string ExamName { get; set; }
        public ExamTypeModel( int ID, string examNm)
        {
            ExamID = ID;
            ExamName = examNm;
        }
    }
}
