/*
 * Shows a two-column grid of products, either all of them or one category's, fetched as JSON from
 * the mobile API each time the page appears. OnAppearing awaits RefreshProducts, which stores the
 * raw response in Application.Current.Properties under "allproducts". DisplayData then turns that
 * shared entry into ProductModel items for the grid. Tapping an item opens its ProductProfile, and
 * the other tap handlers open the all-products list or the categories page.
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
    public partial class ProductList : ContentPage
    {
        private readonly HttpClient _client = new HttpClient();

        /// <summary>
        /// Either a category ID or the literal "All". It is set once in the constructor and read by
        /// RefreshProducts to choose the URL.
        /// </summary>
        private string catCode;

        public ProductList(string catID, string catName)
        {
            InitializeComponent();
            catCode = catID;

            // For "All", catName is ignored.
            if (catID == "All")
            {
                lbl_header.Text = "ALL PRODUCTS";
                Title = "All Products";
            }
            else
            {
                // For example, catName "Shoes" gives the header "SHOES PRODUCTS" and the title
                // "Shoes Products".
                lbl_header.Text = string.Format("{0} PRODUCTS", catName.ToUpper());
                Title = string.Format("{0} Products", catName);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                await RefreshProducts();

                // This also runs when offline or after a failed fetch, so the grid shows whatever
                // "allproducts" last held, which may have been stored by another ProductList.
                DisplayData();

            }
            catch (Exception e)
            {
            }
        }

        async Task RefreshProducts()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

                    //Fetch allproducts
                    string _url = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?fn=AllProducts");

                    if (catCode != "All")
                    {
                        // catCode is appended as is; for example, "5" ends the URL with
                        // fn=CategoryProducts&catID=5.
                        _url = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?fn=CategoryProducts&catID=" + catCode);
                    }
                    
                    Application.Current.Properties["allproducts"] = await _client.GetStringAsync(_url);

                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();

                    DisplayData();
                }
                catch (Exception e)
                {
                    // On failure, the loading page is hidden so it does not stay over this page,
                    // and the stored entry keeps its earlier value.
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
            // A missing or null entry becomes "[]", so deserialization yields an empty list and
            // the grid shows nothing.
            if (!Application.Current.Properties.ContainsKey("allproducts") || Application.Current.Properties["allproducts"] == null)
            {
                Application.Current.Properties["allproducts"] = "[]";
            }

            List<ProductModel> _productlist = new List<ProductModel>(
              JsonConvert.DeserializeObject<List<ProductModel>>(Application.Current.Properties["allproducts"].ToString()));
                        
          featuredList.FlowItemsSource = _productlist;
            featuredList.FlowUseAbsoluteLayoutInternally = true;
            featuredList.FlowColumnCount = 2;
            featuredList.FlowRowBackgroundColor = Color.Transparent;
            featuredList.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Proportional;
        }

        async void featuredList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast relies on FlowItemsSource holding only ProductModel items, as DisplayData
            // sets it.
            ProductModel obj = (ProductModel)e.Item;
                      
            await Navigation.PushAsync(new ProductProfile(obj.product_name, obj.price, obj.description,
                obj.available_qty, obj.photo_aray));
        }

        async void ProductsTapped(object sender, EventArgs e)
        {
            // Pushes a fresh "All" page on top of the navigation stack.
            await Navigation.PushAsync(new ProductList("All", "Products"));
        }

        async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Categories());
        }
    }
}
