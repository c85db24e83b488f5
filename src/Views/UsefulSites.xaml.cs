/*
 * Shows a searchable list of online resources fetched as JSON from the configured web address.
 * When the page appears, the raw response is cached in the application's Properties under
 * "online_list" and its entries are bound to the flow list. Search text filters a freshly parsed
 * copy of that cached string, and tapping an entry opens its link in a new page. Because readers
 * only use the cache, an offline start or a failed request still shows the last fetched list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public partial class UsefulSites : ContentPage
    {
        /// <summary>
        /// A single client is reused for every refresh made by this page instance.
        /// </summary>
        readonly HttpClient _client = new HttpClient();
        public UsefulSites()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // On a successful fetch, RefreshSiteList has already bound the list, so this binds
                // it a second time; when offline or after a failure, this call is what shows the
                // cached or empty list.
                await RefreshSiteList();
                DisplayData();
            }
            catch (Exception) { }
        }

        async Task RefreshSiteList()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    // The loading page is hidden on both the success path and the catch path, so a
                    // failed request does not leave the indicator on screen.
                    DependencyService.Get<Model.ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<Model.ILoadingPageService>().ShowLoadingPage();

                    var uri = MobileConfig.GetWebAddress() + string.Format("api.aspx?data=onlineresources");
                    var json = await _client.GetStringAsync(uri);
                    // The raw JSON text is stored rather than the parsed list, so every reader
                    // deserializes it again.
                    Application.Current.Properties["online_list"] = json;

                    DependencyService.Get<Model.ILoadingPageService>().HideLoadingPage();
                    DisplayData();

                }
                catch (Exception) { DependencyService.Get<Model.ILoadingPageService>().HideLoadingPage(); }
            }
            else
            { await DisplayAlert("Warning", "No Internet Connection", "OK"); }
        }




        private void DisplayData()
        {
            // A missing or null cache is replaced with "[]", so deserialization gives an empty
            // list.
            if (!Application.Current.Properties.ContainsKey("online_list") || Application.Current.Properties["online_list"] == null) { Application.Current.Properties["online_list"] = "[]"; }
            List<OnlineContentModel> allsite = new List<OnlineContentModel>(JsonConvert.DeserializeObject < List < OnlineContentModel >> (Application.Current.Properties["online_list"].ToString()));


            siteListing.FlowItemsSource = allsite;
            siteListing.FlowUseAbsoluteLayoutInternally = true;
            siteListing.FlowColumnCount = 1;
            siteListing.FlowRowBackgroundColor = Color.Transparent;
            siteListing.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Both;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

        }

        private void TxtSearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!Application.Current.Properties.ContainsKey("online_list") || Application.Current.Properties["online_list"] == null) { Application.Current.Properties["online_list"] = "[]"; }
            List<OnlineContentModel> allsite = new List<OnlineContentModel>(JsonConvert.DeserializeObject<List<OnlineContentModel>>(Application.Current.Properties["online_list"].ToString()));

            List<OnlineContentModel> MySearchedItem = null;

            // Both sides are upper-cased, so the match ignores case: "news" matches a title of
            // "Daily News". Empty search text matches every entry.
            MySearchedItem = allsite.Where(
                        x => x.title.ToUpper().Contains(txtSearchText.Text.ToUpper())
                        || x.description.ToUpper().Contains(txtSearchText.Text.ToUpper())

                        ).ToList();


            siteListing.FlowItemsSource = MySearchedItem;
            siteListing.FlowUseAbsoluteLayoutInternally = true;
            siteListing.FlowColumnCount = 1;
            siteListing.FlowRowBackgroundColor = Color.Transparent;
            siteListing.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Both;




        }



        async void SiteListing_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            var site = e.Item as OnlineContentModel;

            var linkurl = site.resource_link;

            // The tapped entry's resource_link is passed to a WebsiteViewer pushed onto the
            // navigation stack.
            await Navigation.PushAsync(new WebsiteViewer(linkurl));
        }

    }
}
