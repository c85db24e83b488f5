/*
 * Shows the given URL in the page's WebView, which Forms wraps in a UrlWebViewSource.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebsiteViewer : ContentPage
    {
        public WebsiteViewer(string url)
        {
            InitializeComponent();
            webView.Source = url;
        }
    }
}
