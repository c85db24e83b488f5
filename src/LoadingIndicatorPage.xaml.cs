using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria
{
    /// <summary>
    /// Shown by the platform's ILoadingPageService over the current page while a request runs.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingIndicatorPage : ContentPage
    {
        public LoadingIndicatorPage()
        {
            InitializeComponent();
        }
    }
}
