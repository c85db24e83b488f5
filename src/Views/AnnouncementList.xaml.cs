/*
 * Shows the server's notices each time the page appears. RefreshNotices saves the raw JSON from
 * user_api.aspx?op=Notices under the "notice_list" key of the app's Properties, and the loading
 * page covers the screen while it does. DisplayData then parses whatever that key holds into
 * AnnouncementModel rows, so the two methods share state only through that key.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using ralvoria.Libraries;
using ralvoria.Model;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnnouncementList : ContentPage
    {
        readonly HttpClient _client = new HttpClient();

        public AnnouncementList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is async void, so an exception has no caller to reach. The empty catch swallows it,
        /// for example malformed stored JSON, and the list keeps its old items.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                await RefreshNotices();
                // Runs even when the fetch failed or the device is offline, so the last cached list
                // is still shown.
                DisplayData();
            }
            catch (Exception)
            {
            }
        }

        async Task RefreshNotices()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

                    var uri = MobileConfig.GetWebAddress() + "user_api.aspx?op=Notices";
                    // Only a successful download overwrites the stored text. On failure the catch
                    // hides the loading page and the old value stays.
                    Application.Current.Properties["notice_list"] = await _client.GetStringAsync(uri);

                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                }
                catch (Exception)
                {
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                }
            }
            else
            {
                // The alert is awaited, so OnAppearing calls DisplayData only after it is
                // dismissed.
                await DisplayAlert("Warning", "No Internet Connection", "OK");
            }
        }

        void DisplayData()
        {
            // On a first run, "[]" is stored so that the parse below gives an empty list.
            if (!Application.Current.Properties.ContainsKey("notice_list") || Application.Current.Properties["notice_list"] == null)
            {
                Application.Current.Properties["notice_list"] = "[]";
            }

            noticeList.ItemsSource = new List<AnnouncementModel>(JsonConvert.DeserializeObject<List<AnnouncementModel>>(Application.Current.Properties["notice_list"].ToString()));
        }
    }
}
