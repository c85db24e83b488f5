/*
 * Lets a user post a job advert by sending four text fields and a deadline to the web API as one
 * GET query. The submit handler first checks that each text field reports itself valid and only
 * then calls Registration. Registration needs a network connection, shows a loading page while the
 * request runs and hides it on success or failure. It then shows the server's reply text, or the
 * exception message, in an alert.
 */
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralvoria.Libraries;
using ralvoria.Model;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewJob : ContentPage
    {
        /// <summary>
        /// A single client is kept for the page's lifetime and reused by every submission.
        /// </summary>
        private HttpClient _client = new HttpClient();

        public NewJob()
        {
            InitializeComponent();
        }

        private async void cmdSubmit_Clicked(object sender, EventArgs e)
        {
            // The deadline picker is not part of this check; only these four fields are.
            if (txt_adtitle.IsValidated && txtDetails.IsValidated &&
                txt_phone_contact.IsValidated && txtCurrSchool.IsValidated)
            {
                await Registration();
            }
            else
            {
                await DisplayAlert("Data Error", "Invalid Data detected. Check and try again", "OK");
            }
        }

        protected async Task Registration()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                string strURL = "-";
                try
                {
                    //loading page
                    var loadingService = DependencyService.Get<ILoadingPageService>();
                    // The loading page has to be registered before it can be shown; the catch
                    // block hides it again so a failed request does not leave it on screen.
                    loadingService.InitLoadingPage(new LoadingIndicatorPage());
                    loadingService.ShowLoadingPage();

                    // Null text becomes an empty value, and escaping keeps symbols inside the
                    // value: a title of "Math & Art" is sent as Math%20%26%20Art, so the & does
                    // not start a new parameter.
                    strURL = MobileConfig.GetWebAddress() + "api.aspx?data=NewJob&title=" + Uri.EscapeDataString(txt_adtitle.Text ?? "") + "&school="
                              + Uri.EscapeDataString(txtCurrSchool.Text ?? "") + "&details=" + Uri.EscapeDataString(txtDetails.Text ?? "") + "&contacts=" + Uri.EscapeDataString(txt_phone_contact.Text ?? "") + "&deadline=" + txtDeadline.Date;

                    string res = await _client.GetStringAsync(strURL);

                    //ends loadinng
                    loadingService.HideLoadingPage();

                    // The response body is shown exactly as the server returned it.
                    await DisplayAlert(MobileConfig.AppName, res, "OK");
                }
                catch (Exception ex)
                {
                    //ends loadinng
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();

                    //error
                    await DisplayAlert("General Error!  ", (ex.InnerException ?? ex).Message ?? "", "Ok");
                }
            }
            else
            {
                // When offline, no loading page is shown and no request is sent.
                await DisplayAlert("General Error!  ", "Network Problem Detected", "Ok");
            }
        }

    }
}
