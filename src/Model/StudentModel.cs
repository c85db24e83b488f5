/*
 * A student as linked to a user email: the link's id, number, relation and status, alongside the
 * admission record, personal details and placement.
 */
using System;

namespace ralvoria.Model
{
    public class StudentModel
    {
        public string childdetails { get; set; }
        public int child_id { get; set; }
        public string user_email { get; set; }
        public string child_no { get; set; }
        public string child_relation { get; set; }
        public string child_status { get; set; }
        public string adm_no { get; set; }
        public string first_name { get; set; }
        public string othernames { get; set; }
        public string gender { get; set; }
        public DateTime birthdate { get; set; }
        public string birthplace { get; set; }
        public string nationality { get; set; }
        public string religion { get; set; }
        public string enteredby { get; set; }
        public DateTime entry_time { get; set; }
        /// <summary>
        /// Admission class, term and year are strings here, while ResultsModel holds class and term
        /// as ints.
        /// </summary>
        public string adm_class { get; set; }
        public string adm_term { get; set; }
        public string adm_year { get; set; }
        public string adm_stream { get; set; }
        /// <summary>
        /// A separate int from child_id above.
        /// </summary>
        public int ID { get; set; }
        public string residential_status { get; set; }
        public string house { get; set; }
        /// <summary>
        /// Stored on its own; nothing here keeps it in step with first_name and othernames.
        /// </summary>
        public string fullnames{ get; set; }

    }
}
