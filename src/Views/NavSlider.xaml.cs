/*
 * Fills the side menu with six fixed entries and opens the one tapped: the handler builds that
 * entry's page, pushes it on the Detail navigation of the app's MasterDetailPage, then closes the
 * menu.
 */
using System;
using System.Collections.Generic;
using ralvoria.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria.Views
{
    /// <summary>
    /// The side menu: the pages that no other page opens.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavSlider : ContentPage
    {
        public NavSlider()
        {
            InitializeComponent();

            // Both level entries open ContentSubjects, and only their titles tell them apart.
            menuList.ItemsSource = new List<MasterPageItem>
            {
                new MasterPageItem { Title = "Shop", IconSource = "cart.png", TargetType = typeof(MainPage) },
                new MasterPageItem { Title = "O Level Content", IconSource = "content.png", TargetType = typeof(ContentSubjects) },
                new MasterPageItem { Title = "A Level Content", IconSource = "content.png", TargetType = typeof(ContentSubjects) },
                new MasterPageItem { Title = "Job Adverts", IconSource = "item_icon.png", TargetType = typeof(SchoolJobList) },
                new MasterPageItem { Title = "Online Resources", IconSource = "website.png", TargetType = typeof(UsefulSites) },
                new MasterPageItem { Title = "Subscription", IconSource = "buy.png", TargetType = typeof(Subscription) },
            };
        }

        private async void menuList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Other entries go through Activator.CreateInstance, so their types need a public
            // parameterless constructor. The two level entries pass "O" or "A".
            var item = (MasterPageItem)e.Item;

            // ContentSubjects takes its level's letter, the first of the entry's title.
            var page = item.TargetType == typeof(ContentSubjects)
                ? new ContentSubjects(item.Title.Substring(0, 1))
                : (Page)Activator.CreateInstance(item.TargetType);

            // This throws InvalidCastException unless MainPage is a MasterDetailPage, and the menu
            // closes only once the push has finished.
            await ((MasterDetailPage)Application.Current.MainPage).Detail.Navigation.PushAsync(page);
            ((MasterDetailPage)Application.Current.MainPage).IsPresented = false;
        }
    }
}
