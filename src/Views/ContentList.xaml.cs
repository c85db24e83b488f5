/*
 * A Xamarin.Forms page that lists downloadable content for one subject, or for every subject when
 * the subject code is "-". On appearing, it fetches JSON from the web API and caches the raw
 * string in the application property "content_list". DisplayData and the search handler each
 * deserialize that cached string, filter it and bind the result to the flow list. Tapping an item
 * opens the file's URL in a browser, and the other handlers push further pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ralvoria.Libraries;
using ralvoria.Model;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Xamarin.Essentials;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentList : ContentPage
    {

        HttpClient _client = new HttpClient();
        /// <summary>
        /// "-" means no subject filter: RefreshData then requests all content and DisplayData skips
        /// filtering.
        /// </summary>
        string sub_code = "-";
        string sub_name = "-";
       
        public ContentList(string subcode,string subname)
        {
            InitializeComponent();
            sub_code = subcode;
            sub_name = subname;
            txt_header.Text = subname+" CONTENT LIST";
            Title = "Content List";
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Any exception from refreshing or displaying is caught and ignored, so the page
                // keeps the list it last showed. When offline, RefreshData binds nothing, and this
                // DisplayData call shows whatever a previous fetch cached.
                await RefreshData();
                DisplayData();
            }
            catch (Exception)
            {

            }

        }

        private async Task RefreshData()
        {
            if (CrossConnectivity.Current.IsConnected == true)
            {
                try
                {

                    // String.Format gets no arguments here, so the URL is just base address, path
                    // and subject code joined together.
                    string url = MobileConfig.GetWebAddress() + String.Format("api.aspx?data=content&subcode=" + sub_code);

                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

                    // Without a subject, the URL is replaced wholesale by the all-content query
                    // (base address + "api.aspx?data=allcontent").
                    if (sub_code == "-")
                    {
                        url = MobileConfig.GetWebAddress() + String.Format("api.aspx?data=allcontent");
                    }
                    
                    string result = await _client.GetStringAsync(url);

                    // Keeping the raw response in Application.Current.Properties lets DisplayData
                    // and the search handler reuse it without another request, and leaves it
                    // available on later offline visits.
                    Application.Current.Properties["content_list"] = result;

                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();

                    DisplayData();
                }
                catch (Exception)
                {
                    // The indicator is hidden on failure too, so a failed request or unparseable
                    // response doesn't leave the loading page up. The previously bound list stays
                    // in place.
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
            // Seeding "[]" makes deserialization yield an empty list on a first run with no
            // fetched data, instead of failing on a missing key.
            if (!Application.Current.Properties.ContainsKey("content_list") || Application.Current.Properties["content_list"] == null)
            {
                Application.Current.Properties["content_list"] = "[]";
            }

            var content_listing = new List<ContentModel>(JsonConvert.DeserializeObject<List<ContentModel>>(Application.Current.Properties["content_list"].ToString()));
            List<ContentModel> processed_list = null;

            if (sub_code != "-")
            {
                // The subject code must match exactly, including case.
                processed_list = content_listing.Where(lst => lst.sub_code == sub_code).ToList();
            }
            else
            {
                processed_list = content_listing;
            }

            contentListing.FlowItemsSource = processed_list;
            // The layout settings are reapplied on every bind; a single proportional column gives
            // full-width rows.
            contentListing.FlowUseAbsoluteLayoutInternally = true;
            contentListing.FlowColumnCount = 1;
            contentListing.FlowRowBackgroundColor = Color.Transparent;
            contentListing.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Proportional;

        }



        private async void featuredList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (await DisplayAlert("Confirmation", "Download File?", "Yes", "No") == true)
            {
                try
                {
                    // e.Item is the ContentModel bound through FlowItemsSource.
                    var content = (ContentModel)e.Item;

                    // The file name is appended as-is after "content/", so the server must serve
                    // the stored file under that exact name.
                    var uri = new Uri(MobileConfig.GetWebAddress() + "content/" + content.file_name);

                    await OpenBrowser(uri);
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Download Error!", ex.Message, "OK");
                }
            }
        }

        private void ProductsTapped(object sender, EventArgs e)
        {

        }

        private async void cmdNew_Clicked(object sender, EventArgs e)
        {
            
            await Navigation.PushAsync(new ContentUpload());
        }

        private async void cmdLogout_Clicked(object sender, EventArgs e)
        {
        }

        private async void cmdNewJob_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NewJob());
        }

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Categories());
        }

        private void TxtSearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke refilters from the full cached list, so deleting characters widens
            // the results again. Both sides are upper-cased, making the match case-insensitive:
            // "math" matches "Basic Mathematics".
            var content_listing = new List<ContentModel>(JsonConvert.DeserializeObject<List<ContentModel>>(Application.Current.Properties["content_list"].ToString()));
            List<ContentModel> processed_list = null;

            if (sub_code != "-")
            {
                processed_list = content_listing.Where(lst => lst.sub_code == sub_code && lst.description.ToUpper().Contains(txtSearchText.Text.ToUpper())).ToList();
            }
            else
            {
                processed_list = content_listing.Where(lst =>  lst.description.ToUpper().Contains(txtSearchText.Text.ToUpper())).ToList();
            }

            contentListing.FlowItemsSource = processed_list;
            contentListing.FlowUseAbsoluteLayoutInternally = true;
            contentListing.FlowColumnCount = 1;
            contentListing.FlowRowBackgroundColor = Color.Transparent;
            contentListing.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Proportional;
        }

        public async Task<bool> OpenBrowser(Uri uri)
        {
            // SystemPreferred opens the URI in the platform's in-app system browser view. The
            // returned bool comes straight from Browser.OpenAsync.
            return await Xamarin.Essentials.Browser.OpenAsync(uri, new Xamarin.Essentials.BrowserLaunchOptions { LaunchMode = Xamarin.Essentials.BrowserLaunchMode.SystemPreferred });
        }
    }
}
