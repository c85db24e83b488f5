/*
 * Builds the app's root UI: a MasterDetailPage whose menu is the NavSlider page and whose detail
 * is a Login page. Each is wrapped in its own NavigationPage so both can push further pages.
 * OnStart seeds a default user name before any page reads it.
 */
using DLToolkit.Forms.Controls;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ralvoria
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // FlowListView has to be initialised before any page that uses its flow lists is
            // created.
            FlowListView.Init();

            //Add Side Menu
            var masterCustomPage = new MasterDetailPage();

            masterCustomPage.Master = new NavigationPage(new Views.NavSlider())
            {
                Title = "Main Page"
            };

            masterCustomPage.Detail = new NavigationPage(new Views.Login("New"));

            MainPage = masterCustomPage;
        }

        protected override void OnStart()
        {
            // Login reads "username" on appearing; on the very first start nothing has stored it yet.
            if (!Properties.ContainsKey("username"))
                Properties["username"] = "Guest";
        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {
        }
    }
}
