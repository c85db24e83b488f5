/*
 * Shows the signed-in user's payment history and lets them close their account. RefreshPayments
 * downloads the payment list for the stored email and caches the raw JSON text in
 * Application.Current.Properties["payments"]. DisplayData and the search handler both re-parse
 * that cached text, so the cache must be written before either reads it. Closing an account asks
 * the server first; only after it succeeds are the stored properties wiped and the Login page
 * pushed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralvoria.Model;
using ralvoria.Libraries;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Subscription : ContentPage
    {
        /// <summary>
        /// One client serves both the payment and close-account requests for the page's lifetime.
        /// </summary>
        HttpClient _client = new HttpClient();
        
        public Subscription()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Works only when online; offline it shows a warning and sends no request. On any failure
        /// it only hides the overlay, so the cache and the list keep their previous contents.
        /// </summary>
        async Task RefreshPayments()
        {
            if(CrossConnectivity.Current.IsConnected == true)
            {
                try
                {
                    // A new indicator page is set up on each call before it is shown.
                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

                    // The stored email is escaped so characters such as '+' or '@' reach the
                    // server intact. A missing "email" key throws, and the catch below handles it.
                    string uri = MobileConfig.GetWebAddress() + string.Format("user_accounts.aspx?fn=Payment&email={0}", Uri.EscapeDataString(Convert.ToString(Application.Current.Properties["email"])));
                    var httpResponse = await _client.GetStringAsync(uri);
                    // The response is stored unparsed, so it must be a JSON array of payment
                    // objects for DisplayData and the search handler to read.
                    Application.Current.Properties["payments"] = httpResponse;

                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();

                    DisplayData();
                }
                catch (Exception ex)
                {
                    // Hiding the overlay here keeps it from staying over the page after a failed
                    // request.
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                }
            }
            else
                await DisplayAlert("Warning", "No Internet Connection", "OK");
        }

        /// <summary>
        /// Returns true only when the request completes without an exception. The caller uses false
        /// (offline or error) to keep the local session untouched.
        /// </summary>
        async Task<bool> CloseAccount()
        {
            if (CrossConnectivity.Current.IsConnected == true)
            {
                try
                {
                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

                    string uri = MobileConfig.GetWebAddress() + string.Format("user_accounts.aspx?fn=CloseAccount&email={0}&phone={1}", Uri.EscapeDataString(Convert.ToString(Application.Current.Properties["email"])), Uri.EscapeDataString(Convert.ToString(Application.Current.Properties["phone"])));
                    var httpResponse = await _client.GetStringAsync(uri);
                    

                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();

                    // The server's reply text is shown as is. Success depends only on the request
                    // not throwing, not on what the text says.
                    await DisplayAlert("TOS App", httpResponse, "OK");
                    return true;
                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                    await DisplayAlert("TOS App", "Error!  [" + ex.Message + "]", "OK");
                }
            }
            else
                await DisplayAlert("Warning", "No Internet Connection", "OK");
            return false;
        }

        void DisplayData()
        {
            // A missing or null cache becomes "[]", so deserialisation yields an empty list and
            // the page shows no rows instead of failing.
            if(!Application.Current.Properties.ContainsKey("payments") || Application.Current.Properties["payments"] == null)
            Application.Current.Properties["payments"] = "[]";

            List<PaymentModel> paymentsc = JsonConvert.DeserializeObject<List<PaymentModel>>(Application.Current.Properties["payments"].ToString());

            List<PaymentModel> payments = new List<PaymentModel>();

            foreach(PaymentModel payment in paymentsc)
            {
                payments.Add(payment);
            }

            // Binds the rows as a single column that fills the width proportionally, with
            // transparent row backgrounds.
            paymentList.FlowItemsSource = payments;
            paymentList.FlowUseAbsoluteLayoutInternally = true;
            paymentList.FlowColumnCount = 1;
            paymentList.FlowRowBackgroundColor = Color.Transparent;
            paymentList.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Proportional;


        }

        /// <summary>
        /// Reloads the payments every time the page appears. Exceptions are caught here because an
        /// async void handler that throws would otherwise end the app.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                await RefreshPayments();
                DisplayData();
            }
            catch (Exception ex) { }
        }

        private void TxtSearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filters the cached JSON by the date as its row shows it and the comments,
            // case-insensitive; an empty search text restores the whole list.
            List<PaymentModel> paymentsc = JsonConvert.DeserializeObject<List<PaymentModel>>(Application.Current.Properties["payments"].ToString());
            // The month name comes from the current culture. For example, a payment dated 5 March
            // 2020 formats as "05 March, 2020" and upper-cases to "05 MARCH, 2020", so typing
            // "march" or "2020" matches it.
            paymentList.FlowItemsSource = paymentsc.Where(
                        x => x.paydate.ToString("dd MMMM, yyyy").ToUpper().Contains(txtSearchText.Text.ToUpper())
                        || x.pay_comments.ToUpper().Contains(txtSearchText.Text.ToUpper())
                        ).ToList();
        }

		/// <summary>
		/// Builds a fixed block of subscription information text and opens it on an AboutInfo page
		/// under the title "Subscription Info".
		/// </summary>
		async void CmdMakePayment_Tapped(object sender, EventArgs e)
		{
			string message = "Payment & Subscription Info:" + "\r\n" + "\r\n";
            message += "1. Payment for subscription may be done by depositing the amount corresponding to your membership level,  annually to the following numbers:" + "\r\n" + "\r\n";
            message += "(a) +256700000000 - Jane Doe (Admin)" + "\r\n" + "\r\n";
            message += "2. Subscription is annual and expires exactly 1 year from date of subscription. Incase the 6 month payment is made, subscription shall expire in 6 months." + "\r\n" + "\r\n";
            message += "3. Membership is classified into Basic, Gold and Platinum. Categorised as follow:" + "\r\n";
            message += "(a) Basic Membership: " + "\r\n";
            message += "    Access Notes & Questions " + "\r\n";
            message += "    Access Jobs Info. " + "\r\n" + "\r\n";
            message += "(b) Gold Membership: " + "\r\n";
            message += "    Access Notes & Questions " + "\r\n";
            message += "    Access Jobs Info " + "\r\n";
            message += "    Upload Notes and earn subscription points " + "\r\n";
            message += "    Access Examiners Corner" + "\r\n" + "\r\n";
            message += "(c) Platinum Membership: " + "\r\n";
            message += "    Access Notes & Questions" + "\r\n";
            message += "    Access Jobs Info" + "\r\n";
            message += "    Upload Notes to earn subscription Points." + "\r\n";
            message += "    Access Member Info & Contacts" + "\r\n";
            message += "    Access Examiners Corner" + "\r\n";
            message += "    Access to digital library" + "\r\n" + "\r\n";
            message += "NB: Founder Members will enjoy Platinum Membership for 2 years." + "\r\n" + "\r\n";
            message += "Please visit the website at www.membership-portal.example for details of fees payable per membership category." + "\r\n" + "\r\n";

            await Navigation.PushAsync(new AboutInfo("Subscription Info", message));
		}

        /// <summary>
        /// Manual refresh, following the same path as OnAppearing.
        /// </summary>
        async void CmdRefresh_Tapped(object sender, EventArgs e)
        {
            await RefreshPayments();
            DisplayData();
        }

        async void CmdCloseAccount_Tapped(object sender, EventArgs e)
        {
            // Only the "Close Account" choice goes on; "Cancel" or dismissing the sheet leaves
            // everything as it is.
            var response = await DisplayActionSheet("Close Account?", "Cancel", "Close Account");
            if (response == "Close Account")
            {
                if (!await CloseAccount())
                    return;
                // Clearing also drops the cached payments, email and phone. The username is then
                // set to "Guest" and saved before navigating, so a restart also starts as a guest.
                Application.Current.Properties.Clear();
                Application.Current.Properties["username"] = "Guest";
                await Application.Current.SavePropertiesAsync();

                // This step requires the main page to be a MasterDetailPage. Login is pushed onto
                // its detail stack, and the menu is hidden afterwards.
                await (Application.Current.MainPage as MasterDetailPage).Detail.Navigation.PushAsync(new Login("New"));

                (Application.Current.MainPage as MasterDetailPage).IsPresented = false;
            }
        }

		
	}
}
