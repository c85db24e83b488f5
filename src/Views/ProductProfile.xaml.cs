/*
 * Shows one product's details, passed in as strings, and lets a signed-in user pay for it through
 * PayPal. The constructor fills the labels, keeps the name and price for BuyNow, and sets a
 * MainViewModel built from the photo value as the binding context. BuyNow checks the stored
 * username and sends guests, or any failure, to a Login page opened with "Purchase".
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralvoria.Model;
using Plugin.Connectivity;
using PayPal.Forms;
using PayPal.Forms.Abstractions;
using Plugin.Connectivity.Abstractions;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ProductProfile : ContentPage
    {
        string photos;
        MainViewModel _vm;
        private HttpClient _client = new HttpClient();
        /// <summary>
        /// Raw constructor values kept so BuyNow can build the PayPal item; prod_price must parse
        /// as a decimal.
        /// </summary>
        string prod_name, prod_price;

        public ProductProfile(string product_name, string price , string description, string stock, string photo)
        {
            InitializeComponent();
            // Exceptions here are swallowed, so a null product_name fails at ToUpper and leaves
            // the stock label, the photos and the binding context unset.
            try
            {
                prod_name = product_name;
                prod_price = price;
                txt_description.Text = description;
                txt_product_name.Text = product_name.ToUpper();
                txt_price.Text = "USD: " + price;
                txt_stock.Text = stock;
                photos = photo;
                BindingContext = _vm = new MainViewModel(photos);
            }
            catch (Exception ex) { }
        }

        private async void BuyNow(object sender, EventArgs e)
        {
            try
            {
                // The Properties indexer throws if "username" was never stored, which lands in the
                // catch below and opens Login.
                if (Application.Current.Properties["username"] != null && Application.Current.Properties["username"].ToString() != "Guest")
                {
                    

                    // A price of "19.99" becomes 19.99m; a non-numeric price throws
                    // FormatException, which also ends in the Login navigation.
                    var result = await CrossPayPalManager.Current.Buy(new PayPalItem(prod_name, decimal.Parse(prod_price), "USD"), 0);

                    if (result.Status == PayPalStatus.Cancelled)
                        await DisplayAlert("Paypal Payment", $"Transaction Cancelled", "OK");
                    else if (result.Status == PayPalStatus.Error)
                        await DisplayAlert("Paypal Payment", $"Error! {result.ErrorMessage}", "OK");
                    else if (result.Status == PayPalStatus.Successful)
                        await DisplayAlert("Paypal Payment", $"Transaction Completed [Code:" + result.ServerResponse.Response.Id + "]", "OK");

                }
                else
                {

                    await Navigation.PushAsync(new Login("Purchase"));
                }

            }
            catch (Exception ex)
            {
                // Reached for parse and PayPal exceptions as well, not only for a missing
                // username.
                await Navigation.PushAsync(new Login("Purchase"));
            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        void Handle_PositionSelected(object sender, CarouselView.FormsPlugin.Abstractions.PositionSelectedEventArgs e)
        {
        }

        void Handle_Scrolled(object sender, CarouselView.FormsPlugin.Abstractions.ScrolledEventArgs e)
        {
        }
    }
}
