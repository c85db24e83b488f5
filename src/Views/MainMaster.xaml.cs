/*
 * Builds the master-detail shell, whose detail pane starts as a navigation stack rooted at
 * MainPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainMaster : MasterDetailPage
	{
		public MainMaster ()
		{
            InitializeComponent();
            // Just set the Detail page property.
            this.Detail = new NavigationPage(new MainPage());
        }
	}
}
