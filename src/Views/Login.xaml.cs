/*
 * Handles sign-in: the login button posts the typed email and password as a form to the configured
 * web address. A non-empty JSON user list is then stored in Application.Current.Properties, and a
 * UserProfile page is pushed. When the page appears, a stored username other than "Guest" skips
 * the form and opens the profile directly, and storage and camera permissions are then checked and
 * requested. The loading page is shown before the request and hidden on each outcome. Side links
 * open text pages or registration inside the master-detail navigation.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using ralvoria.Libraries;
using ralvoria.Model;
using Newtonsoft.Json;
using PCLStorage;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PayPal.Forms;
using PayPal.Forms.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace ralvoria.Views
{
	public partial class Login : ContentPage
	{
        HttpClient _client = new HttpClient();
        string stat = "Back";
        public Login(string status)
        {
            InitializeComponent();
            stat = status;
        }


        /// <summary>
        /// Verification catches its own errors, so this catch only sees exceptions that escape it,
        /// such as one thrown while it shows its own alert.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Verification();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error!  ", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// The service must be initialised with a LoadingIndicatorPage before ShowLoadingPage and
        /// HideLoadingPage are used.
        /// </summary>
        protected async Task Verification()
        {
            // Starts as "-" so the error alert still has something to show in brackets if the
            // failure happens before the URL is built.
            var webaddress = "-";
            try
            {
                DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                DependencyService.Get<ILoadingPageService>().ShowLoadingPage();
                webaddress = MobileConfig.GetWebAddress() + "user_api.aspx?op=Login";
                // A blank entry box can give null Text, so it is sent as an empty string and the
                // form content always gets both fields.
                var response = await _client.PostAsync(webaddress, new FormUrlEncodedContent(new Dictionary<string, string> { ["email"] = txt_username.Text ?? "", ["pass"] = txt_password.Text ?? "" }));
                // EnsureSuccessStatusCode throws on a non-2xx status, which sends control to the
                // catch below instead of parsing an error body.
                var content = await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                // The server answers with a JSON array, and an empty array "[]" means no account
                // matched the email and password.
                if (content != "[]")
                {
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                    List<UserModel> posts = new List<UserModel>(JsonConvert.DeserializeObject<List<UserModel>>(content));
                    // Each user in the array is saved and given its own profile page, so with two
                    // users the second overwrites the stored settings and its page ends up on top.
                    foreach (UserModel user in posts)
                    {
                        UserSettings(user.user_full_names, user.user_phone, user.user_email, user.user_job, user.user_address);
                        DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                        await Navigation.PushAsync(new UserProfile(user.user_full_names, user.user_phone, user.user_email, "Parent"));
                    }
                }
                else
                {
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                    await DisplayAlert(MobileConfig.AppName, "Permission Denied. Check and Try Again ", "OK");
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                // The inner exception is preferred because HttpClient often wraps the real network
                // error, and the URL is appended so the failing address can be seen.
                await DisplayAlert("General Error!  ", (ex.InnerException ?? ex).Message + "[" + webaddress + "]", "Ok");
            }

        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (await DisplayAlert("Warning", "Do you want to RESET your password?", "Yes", "No"))
            {
                await DisplayAlert(MobileConfig.AppName, "Password Reset Completed. Await SMS", "OK");
            }
        }

        /// <summary>
        /// Values are kept under fixed keys that OnAppearing reads back to skip the login form on a
        /// later visit.
        /// </summary>
        private void UserSettings(string username, string phone, string email, string job, string address)
        {

            Application.Current.Properties["username"] = username;
            Application.Current.Properties["phone"] = phone;
            Application.Current.Properties["email"] = email;
            Application.Current.Properties["job"] = job;
            Application.Current.Properties["address"] = address;
            // The save is started but not awaited, so the values are written in the background
            // while the in-memory dictionary is already updated.
            Application.Current.SavePropertiesAsync();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // The indexer throws if "username" was never stored, and the catch below then
                // shows the error instead of navigating. A stored "Guest" keeps the user on this
                // page.
                if (Application.Current.Properties["username"].ToString() != "Guest")
                {
                    await Navigation.PushAsync(new UserProfile(Application.Current.Properties["username"].ToString(),
                        Application.Current.Properties["phone"].ToString(),
                            Application.Current.Properties["email"].ToString(), "Parent"));
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Ixvilix Schools App", "Error: " + ex.Message, "OK");
            }

            try
            {
                // Checks first so the request dialog only appears when storage access is not
                // already granted.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                    {
                        await DisplayAlert("Need Storage", "Please allow storage Permission", "OK");
                    }
                    // The status is taken from the request result only when the dictionary has an
                    // entry for Storage; otherwise the earlier status stays.
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Storage });
                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];
                }

                // Still not granted after the request: the rationale message is shown again where
                // the platform says one should be shown.
                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                    {
                        await DisplayAlert("Need Storage", "Please allow storage Permission", "OK");

                    }
                }
            }
            catch (Exception ex)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                {
                    await DisplayAlert("Need Storage", "Please allow storage Permission", "OK");
                }
            }
            try
            {
                // Same check, request and recheck sequence as for storage, applied to the camera.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                    {
                        await DisplayAlert("Need Storage", "Please grant Camera Permission", "OK");

                    }
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera });
                    if (results.ContainsKey(Permission.Camera))
                        status = results[Permission.Camera];
                }

                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                    {
                        await DisplayAlert("Need Camera", "Please grant Camera Permission", "OK");

                    }
                }
            }
            catch (Exception e)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                {
                    await DisplayAlert("Need Camera", "Please grant Camera Permission", "OK");
                }
            }


        }


        protected override bool OnBackButtonPressed()
        {
            // Starts popping this stack to its root without waiting, then leaves it to the base
            // class whether the back press counts as handled.
            Navigation.PopToRootAsync();
            return base.OnBackButtonPressed();
        }
        private async void RegisterAccount(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Register());
        }

        /// <summary>
        /// Requires Application.Current.MainPage to be a MasterDetailPage, since the cast throws
        /// otherwise. Pages are pushed on its Detail stack, not on this page's own navigation.
        /// </summary>
        private async void Links(string op)
        {
            if (op== "Benefits")
            {
                var content = "The Ixvilix Schools App Offers these features: " +
                    "\r\n\r\nFor Parents:"+
                    "\r\n******************************************************"+
                    "\r\n\r\n1. Access to student results and disciplinary profile."+
                    "\r\n\r\n2. Chat Service for follow up on student issues " +

                    "\r\n\r\nFor students:"+
                    "\r\n******************************************************"+
                    "\r\n\r\n1. Access results and disciplinary profile" +
                    "\r\n\r\n2. Discussion Board for academic interactions"+
                    "\r\n\r\n3. "
                    +"\r\n\r\n\r\n";
                // Closing the master pane after the push makes the new page visible instead of
                // leaving the menu drawn over it.
                await ((MasterDetailPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new AboutInfo("App Features",content));
                ((MasterDetailPage)Application.Current.MainPage).IsPresented = false;
            }else if (op== "Terms and Conditions")
            {
                var content = "These are the terms and conditions for use of this app: " +
                    "\r\n\r\n1. The app is STRICTLY for academic purposes and not for general socialisation." +
                    "\r\n\r\n2. The app should be accessed only by legally designated guardians and parents and not general public." +
                    "\r\n\r\n3. Student Profiles are classified. Access to other students records is prohibited." +
                    "\r\n\r\n"                   
                    ;
                await ((MasterDetailPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new AboutInfo("Terms and Conditions", content));
                ((MasterDetailPage)Application.Current.MainPage).IsPresented = false;
            }
            else if (op == "Register")
            {
                await ((MasterDetailPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new Register());
                ((MasterDetailPage)Application.Current.MainPage).IsPresented = false;
            }
            
        }

        private void cmdBenefits_Clicked(object sender, EventArgs e)
        {
            Links("Benefits");
        }

        private void cmdTerms_Clicked(object sender, EventArgs e)
        {
            Links("Terms and Conditions");
        }

        private void cmdRegister_Click(object sender, EventArgs e)
        {
            Links("Register");
        }

        private void cmdShowReg_Tapped(object sender, EventArgs e)
        {
            // Swaps the panels so the registration panel replaces the login panel on the same
            // page, with no navigation.
            panel_Reg.IsVisible = true;
            panel_login.IsVisible = false;
        }
    }
}
