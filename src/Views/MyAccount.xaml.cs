/*
 * Shows the signed-in user's profile values from the app's stored properties and handles logout,
 * password-change navigation and replacing the profile photo. A photo taken with the camera is
 * kept in mediaFile and posted as multipart form data to an upload page keyed by the user's email.
 * After a successful upload, RefreshImage asks the server for the stored photo file name, saves it
 * under "photo" and loads the image from the member photos folder. Both network steps show the
 * shared loading page through the dependency service and hide it again on success and on error.
 */
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ralvoria.Model;
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Connectivity;

using System.Net.Http;
using Xamarin.Essentials;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAccount : ContentPage
    {
        /// <summary>
        /// Set by cmdChangeProfile_Clicked just before SendFileToServer reads it, so the upload
        /// must always follow a capture.
        /// </summary>
        MediaFile mediaFile;

        /// <summary>
        /// One client per page instance, reused by both the upload and the photo-name lookup.
        /// </summary>
        HttpClient _client = new HttpClient();

        public MyAccount()
        {
            InitializeComponent();

            // The properties indexer throws if a key is missing, so username, phone and email must
            // already be stored before this page is built.
            txt_profile_username.Text = Application.Current.Properties["username"].ToString().ToUpper();
            txt_profile_phone.Text = Application.Current.Properties["phone"].ToString();
            txt_profile_email.Text = Application.Current.Properties["email"].ToString();
            txt_profile_userno.Text = Application.Current.Properties["email"].ToString();
        }

        async void cmdLogout_Clicked(object sender, EventArgs e)
        {
            string action = await this.DisplayActionSheet("Do you want to Logout?", "Logout", "Cancel");
            if (action == "Logout")
            {
                // Clearing drops every stored key, including email and photo. "Guest" is then
                // written back so a username still exists, and the change is saved before Login
                // opens.
                Application.Current.Properties.Clear();
                Application.Current.Properties["username"] = "Guest";
                await Application.Current.SavePropertiesAsync();

                // Assumes MainPage is a MasterDetailPage; Login goes onto the detail stack, then
                // the side menu is closed.
                await (App.Current.MainPage as MasterDetailPage).Detail.Navigation.PushAsync(new Login("New"));
                (App.Current.MainPage as MasterDetailPage).IsPresented = false; //close the Master Detail menu
            }
        }

        async void cmdHome_Clicked(object sender, EventArgs e)
        {
           
        }

        private void cmdPhoto_Clicked(object sender, EventArgs e)
        {

        }

        async void cmdPassword_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ChangePassword());
        }

     

        async void cmdChangePassword_Clicked(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new ChangePassword());
        }

        async void cmdChangeProfile_Clicked(object sender, EventArgs e)
        {
            try
            {
                // If the user cancels the capture, the result can be null; SendFileToServer then
                // fails on GetStream and its own catch shows the error.
                var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "Sample",
                    Name = "MyImage.jpg"
                });


                mediaFile = photo;

                await SendFileToServer();

            }
            catch (Exception ex)
            {
                await DisplayAlert("Teachers of Substance", "Error!  [" + ex.Message + "]", "OK");
            }

        }

        async Task SendFileToServer()
        {
            try
            {
                var rand = new Random();
                int r = rand.Next(10000, 99999);

                DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                DependencyService.Get<ILoadingPageService>().ShowLoadingPage();


                // The email is escaped before it becomes the username query value, so characters
                // such as @ and + reach the server intact.
                Uri uri = new Uri(ralvoria.Libraries.MobileConfig.GeneralLink + "tosadmin/img/memberphotos/Uploader.aspx?username=" + Uri.EscapeDataString(Convert.ToString(Application.Current.Properties["email"])));


                using (MultipartFormDataContent form = new MultipartFormDataContent("---8d0f01e6b3b5dafaaadaada"))
                {
                    // The part name and file name are quoted by hand; the photo stream belongs to
                    // the StreamContent and is released with the form.
                    form.Add(new StreamContent(mediaFile.GetStream()), "\"file\"", "\"" + mediaFile.Path + "\"");

                    using (HttpResponseMessage response = await _client.PostAsync(uri, form))
                    {
                        // On success the alert appears before the loading page is hidden, and
                        // RefreshImage then shows its own loading page.
                        if (response.IsSuccessStatusCode)
                        {
                            // OK

                            form.Dispose();

                            await DisplayAlert("Teachers of Substance", "Upload Completed [" + mediaFile.Path + "]", "OK");

                            DependencyService.Get<ILoadingPageService>().HideLoadingPage();

                            await RefreshImage();
                            
                        }
                        else
                        {
                            DependencyService.Get<ILoadingPageService>().HideLoadingPage();

                            await DisplayAlert("Teachers of Substance", "Upload Error!  [" + response.ReasonPhrase + "]", "OK");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoadingPageService>().HideLoadingPage();

                await DisplayAlert("Teachers of Substance", "Upload Error!  [" + ex.Message + "]", "OK");
            }
        }

        async System.Threading.Tasks.Task RefreshImage()
        {
            // Without a connection no request is sent; only a warning is shown.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

                    string sQuery = ralvoria.Libraries.MobileConfig.GetWebAddress() + String.Format("user_accounts.aspx?fn=Photo&email={0}", Uri.EscapeDataString(Convert.ToString(Application.Current.Properties["email"])));
                    // The response body is used as-is as a file name in the photos folder. For
                    // example, "abc.jpg" gives GeneralLink + "tosadmin/img/memberphotos/abc.jpg".
                    var picture = await _client.GetStringAsync(sQuery);

                    // This method does not call SavePropertiesAsync, so the new name is not
                    // written to storage here.
                    Application.Current.Properties["photo"] = picture;
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                    img_profilepic.Source = ImageSource.FromUri(new Uri(ralvoria.Libraries.MobileConfig.GeneralLink + "tosadmin/img/memberphotos/" + Application.Current.Properties["photo"]));

                }
                catch (Exception ex)
                {

                    // Any failure only hides the loading page and leaves the current image
                    // unchanged.
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                }

            }
            else
            {
                await DisplayAlert("Warning", "No Internet Connection", "OK");
            }
        }
    }
}
