/*
 * Shows a one-column list of contacts fetched from a web endpoint and cached as a raw JSON string
 * in the application Properties under "contacts_list". OnAppearing awaits RefreshMembers, which
 * downloads and renders when online, then calls DisplayData to render again from the cache, so
 * offline the last stored list, or an empty one, is shown. Tapping a contact offers to call or
 * email it, and the search box filters the cached list by title or name.
 */
using DLToolkit.Forms.Controls;
using ralvoria.Libraries;

using ralvoria.Model;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MembersList : ContentPage
    {
        HttpClient _client = new HttpClient();
        private string ListType = "KEY STAFF";
        public MembersList(string Type)
        {
            InitializeComponent();
            ListType = Type;
            // For example, a Type of "staff" gives the header "STAFF DIRECTORY".
            lbl_header.Text = Type.ToUpper() + " DIRECTORY";
        }

        private async void membersList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (ContactModel)e.Item;
            // The sheet returns the text of the chosen button, so "Cancel" or a dismissal matches
            // neither branch and does nothing.
            string action = await DisplayActionSheet("Contact Options", "Cancel", "", "Call","Send Email");
            if (action == "Call")
            {
                // A "+" is prepended to the stored number, so 15551234 becomes tel:+15551234.
                Device.OpenUri(new Uri("tel:+" + item.contact_phone));
            }
            else if ( action == "Send Email")
            {
                Device.OpenUri(new Uri("mailto:" + item.contact_email));
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Any exception from the refresh or the render is swallowed here, so the page
                // stays open without an error.
                await RefreshMembers();
                DisplayData();
            }
            catch (Exception)
            {
            }
        }
        private async System.Threading.Tasks.Task RefreshMembers()
        {
            // When offline, no request is made; the cached JSON, if any, is still rendered by
            // OnAppearing.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

                    string URL = (MobileConfig.GetWebAddress() + String.Format("user_api.aspx?op=CoreContacts"));
                    var response = await _client.GetStringAsync(URL);
                    // Only the unparsed response is cached; DisplayData and the search handler
                    // deserialize it on each use.
                    Application.Current.Properties["contacts_list"] = response;

                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                    DisplayData();
                }
                catch (Exception)
                {
                    // Hiding both indicators on failure keeps a failed request from leaving the
                    // page covered.
                    App_activity_indicator.IsVisible = false;
                    App_activity_indicator.IsRunning = false;
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                }
            }
            else
            {
                await DisplayAlert("Warning", "No Internet Connection", "OK");
            }
        }
        void DisplayData()
        {
            // Seeding "[]" makes the first run without data deserialize to an empty list.
            if (!Application.Current.Properties.ContainsKey("contacts_list") || Application.Current.Properties["contacts_list"] == null)
            {
                Application.Current.Properties["contacts_list"] = "[]";
            }

            var contacts = new List<ContactModel>(JsonConvert.DeserializeObject<List<ContactModel>>(Application.Current.Properties["contacts_list"].ToString()));
            membersList.FlowItemsSource = contacts;
            membersList.FlowUseAbsoluteLayoutInternally = true;
            membersList.FlowColumnCount = 1;
            membersList.FlowRowBackgroundColor = Color.Transparent;
            membersList.FlowColumnExpand = FlowColumnExpand.Proportional;
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {

        }

        void TxtSearchText_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Filters the cached JSON, case-insensitive; an empty search text restores the whole list.
            var contacts = JsonConvert.DeserializeObject<List<ContactModel>>(Application.Current.Properties["contacts_list"].ToString());
            // Both sides are upper-cased before Contains, and each keystroke replaces the source
            // with a new filtered list.
            membersList.FlowItemsSource = contacts.Where(
                        x => x.contact_title.ToUpper().Contains(txtSearchText.Text.ToUpper())
                        || x.contact_name.ToUpper().Contains(txtSearchText.Text.ToUpper())
                        ).ToList();
        }
    }
}
