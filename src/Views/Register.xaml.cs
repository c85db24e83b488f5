/*
 * Registers a new account from this page's form. Button_Clicked checks field validation, the
 * password confirmation and terms acceptance, then awaits Registration. If a network connection is
 * reported, Registration shows a loading page and posts the fields URL-encoded to the configured
 * web address. It then shows the server's reply text and opens Login when that reply contains
 * "Created".
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register : ContentPage
    {
        /// <summary>
        /// One client instance belongs to the page and is reused for every registration attempt
        /// made from it.
        /// </summary>
        HttpClient _client = new HttpClient();
        public Register()
        {
            InitializeComponent();
        }

        protected async Task Registration()
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected == true)
            {

                // Initialised before the try so the error alert can still show an address if a
                // failure happens before the real one is built.
                string webaddress = "-";
                try
                {

                    DependencyService.Get<Model.ILoadingPageService>().InitLoadingPage(new ralvoria.LoadingIndicatorPage());
                    DependencyService.Get<Model.ILoadingPageService>().ShowLoadingPage();

                    webaddress = Libraries.MobileConfig.GetWebAddress() + "user_api.aspx?op=NewAccount";
                    // Empty text fields are sent as empty strings, so all six keys are always
                    // present in the posted form.
                    var fields = new FormUrlEncodedContent(new Dictionary<string, string> { ["email"] = txt_email.Text ?? "", ["pass"] = txt_password.Text ?? "", ["full_name"] = txt_fullnames.Text ?? "", ["phone"] = txt_phone_contact.Text ?? "", ["phy_address"] = txt_phy_address.Text ?? "", ["job"] = txt_job.Text ?? "" });

                    var response = await _client.PostAsync(webaddress, fields);
                    // A non-success status throws here and goes to the catch block, which hides
                    // the loading page before alerting.
                    var content = await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();

                    DependencyService.Get<Model.ILoadingPageService>().HideLoadingPage();

                    await DisplayAlert(Libraries.MobileConfig.AppName, content, "Ok");
                    // Plain substring check on the raw reply text; any other reply leaves the user
                    // on this page after the alert.
                    if (content.Contains("Created"))
                        await Navigation.PushAsync(new Login("New"));
                }
                catch (Exception error)
                {
                    DependencyService.Get<Model.ILoadingPageService>().HideLoadingPage();
                    // The inner exception's message is preferred when one exists, followed by the
                    // address that was being called in brackets.
                    await DisplayAlert("General Error!  ", (error.InnerException ?? error).Message + "[" + webaddress + "]", "Ok");
                }
            }
            else
            {
                await DisplayAlert("General Error!  ", "Network Problem Detected", "Ok");
            }
        }

        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            if (txt_fullnames.IsValidated && txt_email.IsValidated && txt_phone_contact.IsValidated && txt_password.IsValidated)
            {
                // The confirmation field is not part of the validation check above; it is only
                // compared here for an exact match.
                if (txt_password.Text != txt_confirmpassword.Text)
                {
                    await DisplayAlert("Policy Error!", "Password Missmatch", "OK");
                }
                else
                {
                    // Acceptance of the terms is checked last, only after validation and the
                    // password match pass.
                    if (txtAccept.IsChecked)
                        await Registration();
                    else
                        await DisplayAlert("Policy Error!", "You must accept Terms and Conditions first", "OK");
                }
            }
            else
                await DisplayAlert("Data Error", "Invalid Data detected. Check and try again", "OK");
        }
    }
}
