/*
 * Shows the signed-in user's children in a list built from a JSON string cached in
 * Application.Current.Properties under "student_list". Each time the page appears it fetches that
 * JSON from the web API when a connection exists, stores it, and binds the deserialized list. When
 * offline or when the fetch fails, DisplayData shows whatever is already cached, or an empty list.
 * Tapping an item offers pages keyed by admission number, and the search box re-filters the cached
 * JSON, not the bound list.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ImageCircle.Forms.Plugin.Abstractions;
using Newtonsoft.Json;
using Plugin.Connectivity;
using PayPal.Forms;
using PayPal.Forms.Abstractions;
using ralvoria.Model;
using ralvoria.Libraries;
using System.Collections.Generic;
using System.Linq;
using CarouselView.FormsPlugin.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using PCLStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChildrenList : ContentPage
    {
        /// <summary>
        /// One client per page instance, reused by every refresh.
        /// </summary>
        readonly HttpClient _client = new HttpClient();
        String ListType = "MY STUDENTS";
        public ChildrenList()
        {
            InitializeComponent();
        }

        private async void membersList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            StudentModel item = (StudentModel)e.Item;
           
            // Returns the chosen button's text, or "Cancel"; any text not matched below does
            // nothing.
            string action = await DisplayActionSheet("Action Sheet", "Cancel", "", "View Student Profile", "View Exam Results", "View Timetable");
            
            if (action == "View Exam Results")
            {
                await Navigation.PushAsync(new StudentResults(item.adm_no, item.fullnames));
            }
            else if (action == "View Student Profile")
            {
                await Navigation.PushAsync(new StudentProfile(item.adm_no));
            }
            else if (action == "View Timetable")
            {
                await DisplayAlert("Sample Academy App", "Coming Soon", "OK");
            }

        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                    //get records
                    await RefreshChildren();
                    // Runs even when RefreshChildren skipped the fetch, so cached data still
                    // appears offline.
                    DisplayData();
            }
            catch (Exception ex)
            {
            }
        }

        async Task RefreshChildren()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    // The loading page is set up on every refresh, and it is hidden on both the
                    // success path and the failure path.
                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

                    var uri = MobileConfig.GetWebAddress() + String.Format("user_api.aspx?op=MyChildren&email={0}", Uri.EscapeDataString(Convert.ToString(Application.Current.Properties["email"])));


                    var content = await _client.GetStringAsync(uri);
                    // Kept as raw JSON so DisplayData and the search handler can each deserialize
                    // their own copy.
                    Application.Current.Properties["student_list"] = content;
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();

                    DisplayData();
                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                }
            }
            else
            {
                await DisplayAlert("Warning", "No Internet Connection", "OK");
            }
        }

        void DisplayData()
        {
            // Guarantees valid JSON for this method and the search filter; "[]" binds an empty
            // list.
            if (!Application.Current.Properties.ContainsKey("student_list") || Application.Current.Properties["student_list"] == null)
            {
                Application.Current.Properties["student_list"] = "[]";
            }

            var students = new List<StudentModel>(JsonConvert.DeserializeObject<List<StudentModel>>(Application.Current.Properties["student_list"].ToString()));
            membersList.ItemsSource = students;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }

        private void TxtSearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filters the cached JSON, case-insensitive; an empty search text restores the whole list.
            var students = JsonConvert.DeserializeObject<List<StudentModel>>(Application.Current.Properties["student_list"].ToString());
            // Starts from the full cache on every keystroke and matches name, child_no or
            // childdetails, so typing "ann" finds "ANNE".
            membersList.ItemsSource = students.Where(
                        x => x.fullnames.ToUpper().Contains(txtSearchText.Text.ToUpper())
                        || x.child_no.ToUpper().Contains(txtSearchText.Text.ToUpper())
                        || x.childdetails.ToUpper().Contains(txtSearchText.Text.ToUpper())
                        ).ToList();
        }
    }
}
