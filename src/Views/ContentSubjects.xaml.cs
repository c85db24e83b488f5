/*
 * Shows the subjects of one level as a two-column tappable grid. On appearing, the page fetches
 * the full subject list as JSON from the configured web address when a connection exists. It
 * caches the raw text in the application properties under "allsubjects", then filters the cached
 * list by level for display. Because display reads only from that cache, data cached earlier can
 * still be shown when offline.
 */
using ralvoria.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentSubjects : ContentPage
    {
        HttpClient _client = new HttpClient();

        /// <summary>
        /// Default level; the constructor replaces it with its argument, which is also used in the
        /// header and title text.
        /// </summary>
        string sub_level = "O";
        
        public ContentSubjects(string sublevel)
        {
            InitializeComponent();

            sub_level = sublevel;

            txt_header.Text = sublevel + " LEVEL CONTENT BY SUBJECT";

            this.Title = sublevel + " Level Subjects";
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // DisplayData runs after RefreshData whether or not the fetch succeeded, so the
                // grid shows whatever the cache holds.
                await RefreshData();

                DisplayData();
            }
            catch (Exception)
            {
            }
        }
        
        private async Task RefreshData()
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());

                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

                    string url = ralvoria.Libraries.MobileConfig.GetWebAddress() + string.Format("api.aspx?data=subjects");

                    string jsonResponse = await _client.GetStringAsync(url);

                    // The unparsed JSON string is cached, and each display deserializes it again.
                    Application.Current.Properties["allsubjects"] = jsonResponse;

                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();

                    DisplayData();
                }
                catch (Exception)
                {
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                }
            }
            else
            {
                await DisplayAlert("Warning", "No Internet Connection", "OK");
            }
        }   
        
        private void DisplayData()
        {
            if (!Application.Current.Properties.ContainsKey("allsubjects") || Application.Current.Properties["allsubjects"] == null)
            {
                // An empty JSON array makes deserialization yield an empty list, so a first visit
                // with no cache shows an empty grid.
                Application.Current.Properties["allsubjects"] = "[]";
            }            
            
            var allSubjects = new List<SubjectModel>(JsonConvert.DeserializeObject<List<SubjectModel>>(Application.Current.Properties["allsubjects"].ToString()));

            // Exact, case-sensitive match, so a page built with "A" keeps only subjects whose
            // level is "A".
            var finalData = allSubjects.Where(lst => lst.level == sub_level).ToList();

            subList.FlowItemsSource = finalData;

            subList.FlowUseAbsoluteLayoutInternally = true;

            subList.FlowColumnCount = 2;
            
            subList.FlowRowBackgroundColor = Color.Transparent;
            
            subList.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Both;
        }

        private async void featuredList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            var subject = e.Item as SubjectModel;            

            // Opens the content list for the tapped subject, passing its code and name.
            await Navigation.PushAsync(new ContentList(subject.sub_code, subject.sub_name));
        }
        
        private void ProductsTapped(object sender, EventArgs e)
        {
        }

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // Opens the categories page on top of this one.
            await Navigation.PushAsync(new Categories());
        }
    }
}
