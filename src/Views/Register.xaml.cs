using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register : ContentPage
    {
        HttpClient _client = new HttpClient();
        public Register()
        {
            InitializeComponent();
        }

        protected async Task Registration()
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected == true)
            {

                string webaddress = "-";
                try
                {

                    DependencyService.Get<Model.ILoadingPageService>().InitLoadingPage(new ralvoria.LoadingIndicatorPage());
                    DependencyService.Get<Model.ILoadingPageService>().ShowLoadingPage();

                    webaddress = Libraries.MobileConfig.GetWebAddress() + "user_api.aspx?op=NewAccount";
                    string requestAddress = webaddress + string.Format("&email={0}&pass={1}&full_name={2}&phone={3}&phy_address={4}&job={5}", Uri.EscapeDataString(txt_email.Text ?? ""), Uri.EscapeDataString(txt_password.Text ?? ""), Uri.EscapeDataString(txt_fullnames.Text ?? ""), Uri.EscapeDataString(txt_phone_contact.Text ?? ""), Uri.EscapeDataString(txt_phy_address.Text ?? ""), Uri.EscapeDataString(txt_job.Text ?? ""));

                    var content = await _client.GetStringAsync(requestAddress);

                    DependencyService.Get<Model.ILoadingPageService>().HideLoadingPage();

                    await DisplayAlert(Libraries.MobileConfig.AppName, content, "Ok");
                    if (content.Contains("Created"))
                        await Navigation.PushAsync(new Login("New"));
                }
                catch (Exception error)
                {
                    DependencyService.Get<Model.ILoadingPageService>().HideLoadingPage();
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
                if (txt_password.Text != txt_confirmpassword.Text)
                {
                    await DisplayAlert("Policy Error!", "Password Missmatch", "OK");
                }
                else
                {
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
