/*
 * Builds the signed-in user's home page. The constructor greets the user by name, keeps the passed
 * contact details in fields, and fills two flow lists: a three-column main menu and a one-column
 * list of school links. The tap handlers switch on each item's label text and push the matching
 * page, so the labels set in the constructor must match the case strings exactly. Logout wipes the
 * persisted application properties, leaves only a Guest username, and shows the login page inside
 * the master-detail root.
 */
using ralvoria.Model;
using Plugin.Media;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria.Views

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfile : ContentPage
    {
        private string campus_value;
        private string regno_value;
        private string role_value;
        private string phone_value;
        private string email_value;
        private string users_name_value;

        public UserProfile(string users_names, string phone, string email, string userrole)
        {
	        InitializeComponent();
            // A null users_names throws here, because ToUpper is called on it before any field is
            // stored.
            txt_profile_username.Text = "WELCOME  ::  " + users_names.ToUpper();
            role_value = userrole;

            phone_value = phone;
            email_value = email;
            users_name_value = users_names;


            // Each MenuItemModel takes an icon file, a label and a subtitle. The label is what
            // subFeatures_ItemTapped matches on, and "School Directory" has no case there, so
            // tapping it does nothing.
            subFeatures.FlowItemsSource = new List<MenuItemModel>()
            {
                new MenuItemModel("directory.png","Quick Contacts","Contacts of Key Administrators"),
                new MenuItemModel("web.png","School Website","Visit our informative Site"),
                new MenuItemModel("directory.png","School Directory","Names and Contacts of Staff"),

                new MenuItemModel("facebook.png","Facebook","Visit us on facebook"),
                new MenuItemModel("twitter.png","Twitter","Follow us on Twitter"),
             


            };


            subFeatures.FlowUseAbsoluteLayoutInternally = true;
            subFeatures.FlowColumnCount = 1;
            subFeatures.FlowRowBackgroundColor = Color.Transparent;
            subFeatures.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Both;

            ///MainMenu

            mainFeatures.FlowItemsSource = new List<MenuItemModel>()
            {
                new MenuItemModel("myaccount.png","My Account","-"),
                new MenuItemModel("children.png","My Students","-"),
                
             
                new MenuItemModel("notices.png","Notices","-"),
               



            };
          


            mainFeatures.FlowUseAbsoluteLayoutInternally = true;
            // Three columns place the three main items side by side in a single row.
            mainFeatures.FlowColumnCount = 3;
            mainFeatures.FlowRowBackgroundColor = Color.Transparent;
            mainFeatures.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Both;






        }

        protected override bool OnBackButtonPressed()
        {
            // The pop is started but not awaited, so the base result is returned while the pop may
            // still be running.
            Navigation.PopToRootAsync();

            return base.OnBackButtonPressed();
        }


        private async void subFeatures_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast expects every item in the list to be a MenuItemModel. Labels with no
            // matching case fall through without any action.
            var menuItem = (MenuItemModel)e.Item;
            switch (menuItem.menu_label)
            {
                case "Quick Contacts":

                    await Navigation.PushAsync(new MembersList("KEY CONTACTS"));
                    break;

                case "Facebook":

                    // Switch sections share one scope, so the Twitter and website cases reuse this
                    // url variable, and each of them assigns it before use.
                    var url = "https://www.facebook.com/NorthfieldSchool/";

                    await Navigation.PushAsync(new WebsiteViewer(url));
                    break;

                case "Twitter":

                      url = "https://twitter.com/NorthfieldSchool";

                    await Navigation.PushAsync(new WebsiteViewer(url));
                    break;


                case "School Website":

                    url = "https://school.example/";

                    await Navigation.PushAsync(new WebsiteViewer(url));
                    break;

            }


        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // DisplayAlert returns true only when "Yes" is chosen.
            bool logout = await DisplayAlert("Warning", "You will loose all saved info on the phone. Proceed with Logout?", "Yes", "No");


            if (logout == true)
            {

                // Clearing first means that after saving, the stored properties hold only the
                // Guest username.
                Xamarin.Forms.Application.Current.Properties.Clear();

                Xamarin.Forms.Application.Current.Properties["username"] = "Guest";


                await Xamarin.Forms.Application.Current.SavePropertiesAsync();


                // This needs MainPage to be a MasterDetailPage; otherwise the as-cast gives null
                // and this access throws. After the push, the flyout is closed.
                await (Xamarin.Forms.Application.Current.MainPage as Xamarin.Forms.MasterDetailPage).Detail.Navigation.PushAsync(new Login("New"));



                (Xamarin.Forms.Application.Current.MainPage as Xamarin.Forms.MasterDetailPage).IsPresented = false;
            }
        }


        private async void CmdChangePhoto_Clicked(object sender, EventArgs e)
        {

        }

        private async void MainMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {

            var menuItem = (MenuItemModel)e.Item;
            switch (menuItem.menu_label)
            {
                case "My Students":

                    await Navigation.PushAsync(new ChildrenList());

                    break;
                case "Notices":
                    await Navigation.PushAsync(new AnnouncementList());
                    break;


                case "My Account":
                    await Navigation.PushAsync(new MyAccount());
                    break;

                // All three current main labels have cases, so this message appears only for a
                // label added without a matching case.
                default:

                    await DisplayAlert("Northfield Schools App", "Coming in next Version", "OK");
                    break;




            }


        }

        /// <summary>
        /// Opens the URI in the platform's preferred browser mode and returns the result of
        /// Browser.OpenAsync.
        /// </summary>
        public async Task<bool> OpenBrowser(Uri uri)
        {
            return
                await Browser.OpenAsync(uri, new BrowserLaunchOptions { LaunchMode = BrowserLaunchMode.SystemPreferred });

        }


        private void GetFullProfile(System.Object sender, EventArgs e)
        {
 

        }

        /// <summary>
        /// This toolbar shortcut opens the same MyAccount page as the "My Account" menu item.
        /// </summary>
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MyAccount());
        }



        protected override async void OnAppearing()
        {
            base.OnAppearing();
 

        }
    }
}
