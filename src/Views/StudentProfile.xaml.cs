/*
 * Shows one student's profile by finding the admission number given to the constructor in a JSON
 * list of students stored in the application properties under "student_list". AdmNo must be set
 * before DisplayData runs, because the lookup filters on it. If no student matches, the page's
 * fields are left as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralvoria.Model;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralvoria.Views;

using ralvoria.Libraries;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentProfile : ContentPage
    {
        string AdmNo = "-";

        public StudentProfile(string studNo)
        {
            InitializeComponent();

            AdmNo = studNo;

            DisplayData();
        }

        private void DisplayData() 
        {
            // Seeds an empty JSON array so deserialization has valid input when nothing has been
            // stored yet.
            if (!Application.Current.Properties.ContainsKey("student_list") || Application.Current.Properties["student_list"] == null) {
                Application.Current.Properties["student_list"] = "[]";
            }

            var studentlist = new List<StudentModel>(JsonConvert.DeserializeObject<List<StudentModel>>(Application.Current.Properties["student_list"].ToString()));

            // Matches on adm_no. If there are duplicates, only the first match is shown.
            studentlist = studentlist?.Where(x => x.adm_no == AdmNo).ToList();

            if (studentlist == null || studentlist.Count == 0) {
                return;
            }

            txt_profile_username.Text = studentlist[0].fullnames;
            txt_stud_no.Text = studentlist[0].child_no;
            // For example, 5 March 2010 shows as "05 March, 2010".
            txt_birthDate.Text = studentlist[0].birthdate.ToString("dd MMMM, yyyy");
            txt_sex.Text = studentlist[0].gender;
            txt_nationality.Text = studentlist[0].nationality;
            txt_residence.Text = studentlist[0].residential_status;
            txt_house.Text = studentlist[0].house;

            // The photo URL is the configured base address, then child_no, then "_photo.jpg".
            img_profilepic.Source = ImageSource.FromUri(new Uri(MobileConfig.GetPhotoAddress() + studentlist[0].child_no + "_photo.jpg"));
        }

        void CmdLogout_Clicked(object sender, EventArgs e)
        {
        }
    }
}
