/*
 * Shows a titled information page: header becomes the page title and, uppercased, the heading
 * label, while info fills the body.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutInfo : ContentPage
    {
        public AboutInfo(string header, string info)
        {
            InitializeComponent();

            Title = header;
            lbl_header.Text = header.ToUpper();
            lbl_info.Text = info;
        }
    }
}
