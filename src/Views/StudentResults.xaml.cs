/*
 * Shows one student's exam results for a year, term and exam picked on the page, fetched from the
 * web API. The constructor fills the year picker and stores the student number. The handler at the
 * end runs the summary request and then the per-subject request. The summary sets the total,
 * position and population labels directly. The per-subject JSON is saved in App.Current.Properties
 * under "student_results", then read back by DisplayData and filtered into the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using ralvoria.Model;

namespace ralvoria.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StudentResults : ContentPage
	{
        /// <summary>
        /// Replaced by the constructor argument; used both in the query string and as the filter in
        /// DisplayData.
        /// </summary>
        string Admno = "-";
        private HttpClient _client = new HttpClient();
        public StudentResults (string studNo, string stud_name)
		{
            InitializeComponent();
            var stud_years = new List<string>();
            // Six years, oldest first: a current year of N gives N-5 through N.
            for (int x = -5; x <= 0; x++)
                stud_years.Add(DateTime.Now.AddYears(x).Year.ToString());
            txtYear.ItemsSource = stud_years;
            Admno = studNo;
            lbl_header.Text = String.Format("RESULTS FOR {0} [{1}]", stud_name, studNo);
            
		}

        private void ResultsList_ItemTapped(object sender, ItemTappedEventArgs e)
        {

        }

        private async Task RefreshResults()
        {
            // check if there is network
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();
                    // If any picker has no selection, SelectedItem.ToString() throws, and the
                    // catch below only hides the loading page.
                    var url = Libraries.MobileConfig.GetWebAddress() + String.Format("user_api.aspx?op=StudentResults&trm={0}&yr={1}&admno={2}&exID={3}", txtTerm.SelectedItem.ToString(), txtYear.SelectedItem.ToString(), Admno, txtExam.SelectedItem.ToString());

                    var json = await _client.GetStringAsync(url);
                    // DisplayData reads the results from this stored entry rather than taking them
                    // as a parameter.
                    App.Current.Properties["student_results"] = json;
                    DisplayData();
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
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
        private async Task RefreshResultsSummary()
        {
            // check if there is network
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();
                    // Same query parameters as the per-subject request, with a different op value.
                    var url = Libraries.MobileConfig.GetWebAddress() + String.Format("user_api.aspx?op=StudentSummaryResults&trm={0}&yr={1}&admno={2}&exID={3}", txtTerm.SelectedItem.ToString(), txtYear.SelectedItem.ToString(), Admno, txtExam.SelectedItem.ToString());

                    var json = await _client.GetStringAsync(url);
                    // Only the first element is used; an empty array throws on sdata[0], which
                    // leads to the "No Data Available" alert below.
                    var sdata = JsonConvert.DeserializeObject<List<ResultsSummaryModel>>(json);
                    txtTotalmarks.Text = sdata[0].TotalMark.ToString();
                    txtTotalPoints.Text = sdata[0].TotalPoints.ToString();
                    txtDivision.Text = sdata[0].Division.ToString();
                    txtPopulation.Text = "Stream: " + sdata[0].StreamPopulation.ToString() + ", Class: " + sdata[0].ClassPopulation.ToString();
                    txtPosition.Text = "Stream: " + sdata[0].StreamPosition.ToString() + ", Class: " + sdata[0].ClassPosition.ToString();

                    // For ExamClass above 4, the division, position and total mark tabs are
                    // hidden, and nothing on this page sets them visible again.
                    if (sdata[0].ExamClass > 4)
                    {
                        tab_division.IsVisible = false;
                        tab_position.IsVisible = false;
                        tab_totalmark.IsVisible = false;
                    }

                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                    // Until year, term and exam are all chosen there is nothing to ask for yet.
                    if (txtYear.SelectedItem != null && txtTerm.SelectedItem != null && txtExam.SelectedItem != null)
                        await DisplayAlert("Warning", "No Data Available", "OK");
                }
            }
            else
            {
                await DisplayAlert("Warning", "No Internet Connection", "OK");
            }
        }
        void DisplayData()
        {
            // A stored null is replaced with an empty JSON array so the deserialize step yields an
            // empty list.
            if (App.Current.Properties["student_results"] == null)
            {
                App.Current.Properties["student_results"] = "[]";
            }
            var list = JsonConvert.DeserializeObject<List<ResultsModel>>(App.Current.Properties["student_results"].ToString());
            // Keeps only rows whose adm_no exactly equals Admno.
            list = list.Where(x => x.adm_no == Admno).ToList();

            resultsList.ItemsSource = list;

            // RefreshResults also calls HideLoadingPage right after this method returns.
            DependencyService.Get<ILoadingPageService>().HideLoadingPage();
        
        }
        private async void TxtTerm_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The summary runs first, and each call shows and hides its own loading page.
                await RefreshResultsSummary();
                await RefreshResults();
            }
            catch (Exception ex) {
                await DisplayAlert("Warning", "No Data Available", "OK");
            }
        }
    }
}
