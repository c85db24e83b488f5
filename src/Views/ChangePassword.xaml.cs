using Plugin.Connectivity;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePassword : ContentPage
    {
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
                    var url = Libraries.MobileConfig.GetWebAddress() + String.Format("user_accounts.aspx?fn=ChangePassword&email={0}&newpassword={1}&password={2}",
                                                            Uri.EscapeDataString(Convert.ToString(Application.Current.Properties["email"])),
                                                            Uri.EscapeDataString(txt_newpassword.Text ?? ""),
                                                            Uri.EscapeDataString(txt_curpassword.Text ?? ""));
                    var result = await _client.GetStringAsync(url);
                    DependencyService.Get<Model.ILoadingPageService>().HideLoadingPage();
                    await DisplayAlert("Info", result ?? "", "OK");
                }
                catch (Exception)
                {
                    DependencyService.Get<Model.ILoadingPageService>().HideLoadingPage();
                }
            }
            else
                await DisplayAlert("Warning", "No Internet Connection", "OK");
        }

        private async void cmdChangePassword_Clicked(object sender, EventArgs e)
        {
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
