/*
 * Lets the user change their password. The button handler checks that the new and confirmation
 * entries match, then posts the stored email with the current and new passwords as a form to the
 * configured web address. A loading page is shown during the request and hidden on both success
 * and failure before an alert shows the server's reply or the exception message. Without a
 * connection no request is sent.
 */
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
    public partial class ChangePassword : ContentPage
    {
        /// <summary>
        /// One client per page instance, reused by every attempt on this page.
        /// </summary>
        private HttpClient _client = new HttpClient();

        public ChangePassword()
        {
            InitializeComponent();
        }

        private async Task ProcessPasswordChange()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    DependencyService.Get<Model.ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<Model.ILoadingPageService>().ShowLoadingPage();
                    var url = Libraries.MobileConfig.GetWebAddress() + "user_accounts.aspx?fn=ChangePassword";
                    // Blank entries are sent as empty strings rather than null.
                    var response = await _client.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string> {
                                                            ["email"] = Convert.ToString(Application.Current.Properties["email"]),
                                                            ["newpassword"] = txt_newpassword.Text ?? "",
                                                            ["password"] = txt_curpassword.Text ?? "" }));
                    // A non-2xx status throws here, so control goes to the catch, which still
                    // hides the loading page.
                    var result = await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                    DependencyService.Get<Model.ILoadingPageService>().HideLoadingPage();
                    // Any 2xx reply counts as success here, so the body text shown is the only
                    // sign of whether the server accepted the change.
                    await DisplayAlert("Info", result ?? "", "OK");
                }
                catch (Exception ex)
                {
                    DependencyService.Get<Model.ILoadingPageService>().HideLoadingPage();
                    await DisplayAlert("Error! ", ex.Message, "OK");
                }
            }
            else
                await DisplayAlert("Warning", "No Internet Connection", "OK");
        }

        private async void cmdChangePassword_Clicked(object sender, EventArgs e)
        {
            // Plain string equality: two empty entries match and go on to the server, while null
            // against an empty string does not match.
            if (txt_newpassword.Text != txt_confirmpassword.Text)
            {
                await DisplayAlert("Error! ", "Non-Matching Passwords. Check and try again", "OK");
            }
            else
            {
                await ProcessPasswordChange();
            }
        }

    }
}
