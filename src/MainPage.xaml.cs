/*
 * Runs the home screen. On each appearance it shows a loading overlay, downloads trending and
 * featured product lists as JSON, caches the raw text in Application.Current.Properties, and binds
 * both lists to two-column flow views. The cache lets DisplayData show the last fetched lists when
 * the device is offline or the download fails. After loading, it checks location permission and
 * returns to the navigation root if permission is not granted. Tap handlers push product,
 * category, web, phone and about pages or open the maps app.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using DLToolkit.Forms.Controls;
using ralvoria.Libraries;
using ralvoria.Model;
using ralvoria.Views;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ralvoria
{
    public partial class MainPage : ContentPage
    {
        int tapCount = 0;
        /// <summary>
        /// One client is kept for the page's lifetime and reused for both product requests in
        /// RefreshProducts.
        /// </summary>
        HttpClient _client = new HttpClient();

        public MainPage()
        {
            InitializeComponent();
            double.TryParse(AppInfo.VersionString, NumberStyles.Float, CultureInfo.InvariantCulture, out double number);
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Login("New"));
        }

        private async void WebIcon_Tapped(object sender, EventArgs e)
        {
            var otherPage = new WebsiteViewer("http://www.university.example");
            await Navigation.PushAsync(otherPage);
        }

        private async void FaceBook_Tapped(object sender, EventArgs e)
        {
            var otherPage = new WebsiteViewer("https://web.facebook.com/pages/Sample-University/000000000000000");
            await Navigation.PushAsync(otherPage);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Persists Properties, including the cached product JSON, so the lists can still be
            // shown on a later start without a connection.
            Application.Current.SavePropertiesAsync();

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            //Show Loading Initial Screen
            try
            {
                // The loading page is set up and shown before the network call. Both the normal
                // path and the catch hide it, so the overlay does not stay over the page after an
                // error.
                DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

                // After a successful download, RefreshProducts already calls DisplayData. The call
                // below also renders the cached or empty lists when the device was offline or the
                // download failed.
                await RefreshProducts();

                DisplayData();

                DependencyService.Get<ILoadingPageService>().HideLoadingPage();

            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoadingPageService>().HideLoadingPage();
            }

            //Check Persmissions
            try
            {
                // First the current status is checked. If the platform asks for a rationale, an
                // explanation is shown, and then permission is requested. If the result dictionary
                // lacks the Location key, the status read first is kept, so it still counts as not
                // granted.
                var permission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (permission != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                    {
                        await DisplayAlert("Need location", "Please allow location Permission", "OK");
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    if (results.ContainsKey(Permission.Location))
                        permission = results[Permission.Location];
                }

                // A denial at this point leaves the page stack cleared back to its root.
                if (permission != PermissionStatus.Granted)
                {
                    await DisplayAlert("Location Denied", "Can not continue, try again.", "OK");
                    await Navigation.PopToRootAsync();
                }
            }
            catch (Exception ex)
            {
                // Any exception while checking or requesting permission is handled the same way as
                // a denial.
                await DisplayAlert("Location Denied", "Can not continue, try again.", "OK");
                await Navigation.PopToRootAsync();
            }
        }

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
        }

        async void coming_soon(object sender, EventArgs e)
        {
            await DisplayAlert("Bright Threads Boutique", "Coming in Verion 2.0", "OK");
        }

        private async void PhoneProperties(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MyPhone());
        }

        private async void AboutApp(object sender, EventArgs e)
        {
            string info = "This is the official Mobile App of Bright Threads Boutique. The App is designed to ease access to kitenge fashions in a variety of styles in the confort of your home - enabling you enjoy fashion at ease with Mobile payments.";

            await Navigation.PushAsync(new AboutInfo("About App", info));
        }

        private async void MapsViewer(object sender, EventArgs e)
        {
            // The sheet offers one choice. Cancel or a dismissal returns a different string, so
            // nothing opens.
            string action = await DisplayActionSheet("Bright Threads Boutique", "Cancel", "", new string[] {"Our Offices"});

            if (action == "Our Offices")
                await NavigateToCampus( 3.0109195, 30.9123641,"Bright Threads Boutique - South Africa");
        }

        public async Task NavigateToCampus(double lat, double longit, string Names)
        {
            // Opens the platform maps app at the given latitude and longitude, with Names as the
            // label.
            var location = new Location(lat, longit);

            var options = new MapLaunchOptions { Name = Names };

            await Map.OpenAsync(location, options);
        }

        async void TrendingItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast relies on DisplayData binding only ProductModel lists to myList.
            ProductModel item = (ProductModel)e.Item;

            await Navigation.PushAsync(new ProductProfile(item.product_name, item.price, item.description, item.available_qty, item.photo_aray));
        }

        void DisplayData()
        {
            // A missing or null cache entry becomes an empty JSON array, so on first launch,
            // before any successful download, deserializing gives an empty list.
            if (!Application.Current.Properties.ContainsKey("trendingproducts") || Application.Current.Properties["trendingproducts"] == null)
            {
                Application.Current.Properties["trendingproducts"] = "[]";
            }

            if (!Application.Current.Properties.ContainsKey("featuredproducts") || Application.Current.Properties["featuredproducts"] == null)
            {
                Application.Current.Properties["featuredproducts"] = "[]";
            }

            List<ralvoria.Model.ProductModel> Items = new List<ralvoria.Model.ProductModel>(JsonConvert.DeserializeObject<List<ralvoria.Model.ProductModel>>(Application.Current.Properties["trendingproducts"].ToString()));

            myList.FlowItemsSource = Items;

            List<ProductModel> FeaturedItems = new List<ProductModel>(JsonConvert.DeserializeObject<List<ProductModel>>(Application.Current.Properties["featuredproducts"].ToString()));

            featuredList.FlowItemsSource = FeaturedItems;
  
             // Both lists use two columns whose widths expand proportionally, on a transparent row
             // background.
             myList.FlowUseAbsoluteLayoutInternally = true;
             myList.FlowColumnCount = 2;
             myList.FlowRowBackgroundColor = Color.Transparent;
             myList.FlowColumnExpand = FlowColumnExpand.Proportional;

             featuredList.FlowUseAbsoluteLayoutInternally = true;
             featuredList.FlowColumnCount = 2;
             featuredList.FlowRowBackgroundColor = Color.Transparent;
             featuredList.FlowColumnExpand = FlowColumnExpand.Proportional;

            lbl_featured.Text = "FEATURED PRODUCTS";
            lbl_trending.Text = "TRENDING PRODUCTS";
        }

        async Task RefreshProducts()
        {
            // When offline, only a warning is shown and the cache is left unchanged. The caller
            // then renders whatever was cached before.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    App_activity_indicator.IsVisible = true;
                    App_activity_indicator.IsRunning = true;

                    var trending_uri = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?fn=Trending");

                    string featured_address = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?fn=Featured");

                    // The two requests run one after the other, and both results are stored only
                    // after both succeed. For example, if Trending returns but Featured throws,
                    // neither cache key changes.
                    var trendingresult = await _client.GetStringAsync(trending_uri);

                    var featuredresult = await _client.GetStringAsync(featured_address);

                    // The raw response text is cached unparsed. Because DisplayData parses it
                    // inside this try, a parse error there is caught below.
                    Application.Current.Properties["featuredproducts"] = featuredresult;
                    Application.Current.Properties["trendingproducts"] = trendingresult;

                    App_activity_indicator.IsVisible = false;
                    App_activity_indicator.IsRunning = false;

                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();

                    DisplayData();
                }
                catch (Exception ex)
                {
                    // On any failure both indicators are hidden, and the cached lists keep their
                    // previous values.
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();

                    App_activity_indicator.IsVisible = false;
                    App_activity_indicator.IsRunning = false;
                }

            }
            else
            {
                await DisplayAlert("Warning", "No Internet Connection", "OK");
            }
        }

        async void featuredList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            // This is the same navigation as TrendingItemTapped, but for items in the featured
            // list.
            var item = (ProductModel)e.Item;
            await Navigation.PushAsync(new ProductProfile(item.product_name, item.price, item.description, item.available_qty, item.photo_aray));
        }

        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            // Opens the full product list, passing "All" and "Products" to ProductList.
            await Navigation.PushAsync(new ProductList("All", "Products"));
        }

        private async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Categories());
        }
    }
}
