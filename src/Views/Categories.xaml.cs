/*
 * Downloads the category list from a web endpoint each time the page appears and shows it as a
 * two-column tappable grid. The raw JSON string is kept in Application.Current.Properties under
 * "Categories", and DisplayData always rebuilds the grid from that cache. As a result, when the
 * device is offline or the request fails, the grid shows the last cached list, or an empty one.
 * Tapping a category opens a ProductList for that category.
 */
using DLToolkit.Forms.Controls;
using ralvoria.Libraries;
using ralvoria.Model;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Categories : ContentPage
    {
        /// <summary>
        /// One client instance is reused for every refresh of this page.
        /// </summary>
        private HttpClient _client = new HttpClient();

        public Categories()
        {
            InitializeComponent();
        }

        //load categories on startup
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            try
            {
                // RefreshCategories catches its own request errors, so the DisplayData call below
                // still runs after a failure.
                await RefreshCategories();
                DisplayData();

            }
            catch (Exception ex)
            {

            }

        }

        private async Task RefreshCategories()

        {
            if (CrossConnectivity.Current.IsConnected)
            {
                //start api call

                try
                {
                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

                    string uri = MobileConfig.GetWebAddress() + String.Format("mobile_api.aspx?fn=Categories");
                    string webResult = await _client.GetStringAsync(uri);
                    // The unparsed JSON is cached for the app session, and DisplayData parses it
                    // later.
                    Application.Current.Properties["Categories"] = webResult;
                   
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                    DisplayData();


                    //end api call
                }
                catch (Exception ex)
                {
                    // On failure, the indicators are hidden so the page is not left blocked, and
                    // the old cache stays in place.
                    App_activity_indicator.IsVisible = false;
                    App_activity_indicator.IsRunning = false;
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
            // A missing or null entry becomes "[]", so deserialization gives an empty list and the
            // grid renders empty.
            if (!Application.Current.Properties.ContainsKey("Categories") || Application.Current.Properties["Categories"] == null)
            {
                Application.Current.Properties["Categories"] = "[]";
            }
            //get list of categories from application properties and convert to list
            List<CategoryModel> categories = new List<CategoryModel>(JsonConvert.DeserializeObject<List<CategoryModel>>(Application.Current.Properties["Categories"].ToString()));

            featuredList.FlowItemsSource = categories;
            featuredList.FlowUseAbsoluteLayoutInternally = true;
            featuredList.FlowColumnCount = 2;
            featuredList.FlowRowBackgroundColor = Color.Transparent;
            featuredList.FlowColumnExpand = FlowColumnExpand.Proportional;
        }

        private async void featuredList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            CategoryModel selected_item = (CategoryModel)e.Item;
            // The category's ID and name are passed to ProductList.
            await Navigation.PushAsync(new ProductList(selected_item.ID, selected_item.category_name));
        }

        private async void AllProductList(object sender, EventArgs e)
        {
            // The values "All" and "Products" fill the same ID and name slots that a category tap
            // uses.
            await Navigation.PushAsync(new ProductList("All", "Products"));
        }
    }
}
