/*
 * Loading-page contract: set up, optionally from a given ContentPage, then shown and hidden.
 */
using Xamarin.Forms;

namespace ralvoria.Model
{
    public interface ILoadingPageService
    {
        void InitLoadingPage(ContentPage loadingIndicatorPage = null);

        void ShowLoadingPage();

        void HideLoadingPage();
    }
}
