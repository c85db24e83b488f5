/*
 * Lets the user pick a file, choose a level and subject, and upload the file to the server as
 * multipart content, with its details sent as headers. When the page appears, the full subject
 * list is downloaded as raw JSON into Application.Current.Properties["allsubjects"]. Each change
 * of level re-filters that list into the subject picker. Browse stores the picked file's path and
 * name in the application properties, and Upload reads them back, so Browse must run first. The
 * upload also needs a "username" entry in the same properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using LeoJHarris.FilePicker;
using LeoJHarris.FilePicker.Abstractions;
using Newtonsoft.Json;
using PCLStorage;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralvoria.Libraries;
using ralvoria.Model;
using FileAccess = PCLStorage.FileAccess;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentUpload : ContentPage
    {
        byte[] image;

        // Instantiate http client
        private HttpClient _client = new HttpClient();

        public ContentUpload()
        {
            InitializeComponent();
        }

        private void txt_level_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilds the subject picker from the cached JSON each time the level changes.
            DataBind();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Any exception that escapes RefreshData is discarded, so the page still shows.
                await RefreshData();
            }
            catch (Exception)
            { }
        }

        private async Task RefreshData(){
            // When offline, only a warning is shown, and any earlier "allsubjects" value stays in
            // place for DataBind.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

                    // Download all subject codes and store in the application variable
                    string url = MobileConfig.GetWebAddress() + string.Format("api.aspx?data=subjects");
                    string tmpSubject = await _client.GetStringAsync(url);
                    // The raw JSON string is stored unparsed, and DataBind deserializes it on
                    // every level change.
                    Application.Current.Properties["allsubjects"] = tmpSubject;

                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                }
                catch (Exception)
                {
                    // A failed download leaves "allsubjects" unchanged and only hides the loader.
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                }
            }
            else
            {
                await DisplayAlert("Warning", "No Internet Connection", "OK");
            }
        }

        private void DataBind()
        {
            // A missing or null entry becomes "[]", so deserializing gives an empty list and the
            // subject picker is left empty.
            if (!Application.Current.Properties.ContainsKey("allsubjects") || Application.Current.Properties["allsubjects"] == null){
                Application.Current.Properties["allsubjects"] = "[]";
            }

            var allsubjects = JsonConvert.DeserializeObject<List<SubjectModel>>(Application.Current.Properties["allsubjects"].ToString());
            // Only the first character of the selected level's text is compared with each
            // subject's level. For example, a level item "2nd year" keeps the subjects whose level
            // is "2".
            var levelsubjects = allsubjects.Where(lst => lst.level == txt_level.SelectedItem.ToString().Substring(0,1)).ToList();

            // Display all subjects for the said level
            txtSubject.ItemsSource = levelsubjects;
        }

        private async Task SendFileToServer(Stream memoryStream, string name)
        {
            try
            {
                // A random five-digit prefix from 10000 to 99999 is added to the name. For
                // example, 48213 and "notes.pdf" give the FileName header "48213_notes.pdf".
                int filenameid = new Random().Next(10000, 99999);
                DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

                // Generate the final URL
                Uri uri = new Uri(MobileConfig.GetWebAddress() + "content/ContentWriter.aspx");

                // Send the file as body request
                using (var content = new MultipartFormDataContent("---8d0f01e6b3b5dafaaadaada"))
                {
                    using (var fileContent = new StreamContent(memoryStream))
                    {
                        // The part is always named "File" and given a new GUID with a .jpg
                        // extension, whatever the real file type is. The real name travels in the
                        // FileName header instead.
                        content.Add(fileContent, "File", Guid.NewGuid().ToString() + ".jpg");
                        // All metadata is added as headers on the multipart content, not as form
                        // fields.
                        content.Headers.Add("FileName", filenameid + "_" + name);
                        // The full level text is sent, not just the first character that DataBind
                        // filters on.
                        content.Headers.Add("Level", txt_level.SelectedItem.ToString());
                        var s = (SubjectModel)txtSubject.SelectedItem;
                        // SelectedItem is null until a subject is picked, so s.sub_code throws and
                        // the caller shows the error.
                        content.Headers.Add("Subject", s.sub_code);
                        content.Headers.Add("Description", txtDetails.Text);
                        // This throws if "username" was never stored in the application
                        // properties. The catch below then hides the loader and the caller shows
                        // the error.
                        content.Headers.Add("Owner", Application.Current.Properties["username"].ToString());
                        using (HttpResponseMessage response = await _client.PostAsync(uri, content))
                        {
                            // Success is judged by the response's status code. Any other status
                            // hides the loader and is thrown to the caller, which shows it.
                            if (response.IsSuccessStatusCode)
                            {
                                content.Dispose();
                                // The success alert is awaited before the loader is hidden, so the
                                // loader stays up until the user dismisses it.
                                await DisplayAlert("Teachers of Substance", "File Transfer Completed!", "OK");
                                DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                            }
                            else
                            {
                                DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                                // On a non-success status this throws, and the catch below handles
                                // it like any other failure.
                                response.EnsureSuccessStatusCode();
                            }
                        }

                    }
                }
            }
            catch (Exception)
            {
                DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                // Rethrowing lets cmdUpload_Clicked show the message and skip its own completion
                // alert.
                throw;
            }
        }

        // Initiate File Upload - step one
        private async void cmdUpload_Clicked(object sender, EventArgs e)
        {
            // Read the file back
            try
            {
                // This needs "filepath" to be set by cmdBrowse_Clicked; otherwise the lookup
                // throws and the error alert shows.
                var file = await FileSystem.Current.LocalStorage.GetFileAsync(Application.Current.Properties["filepath"].ToString());
                using (var fileStream = await file.OpenAsync(FileAccess.ReadAndWrite))
                {
                    // Get file size
                    double fl_size = fileStream.Length;

                    // Upload the file
                    await SendFileToServer(fileStream, Application.Current.Properties["filename"].ToString());

                    // Calculate the file size
                    double fl_total = fl_size / 1048576;

                    // notify the user
                    await DisplayAlert("Teachers of Substance", "File Upload Complete! [Size: " + fl_total.ToString("0.0") + " MB]", "OK");
                }
            }
            catch (Exception ex)
            {
                // This catches missing properties, file-open failures and any error rethrown from
                // SendFileToServer.
                await DisplayAlert("Teachers of Substance", "Upload Error!  [" + ex.Message + "]", "OK");
            }
            
        }

        // File Selection
        private async void cmdBrowse_Clicked(object sender, EventArgs e)
        {
            // Select the file to upload
            try
            {
                FileData fileData = await CrossFilePicker.Current.PickFileAsync();
                // A null result gets no path stored and is reported as "File Error!".
                if (fileData != null)
                {
                    DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();
                    // A new pick replaces any earlier selection, and the upload reads these
                    // entries later.
                    Application.Current.Properties["filepath"] = fileData.FilePath;
                    Application.Current.Properties["filename"] = fileData.FileName;
                    await DisplayAlert("Teachers of Substance", "File Selected :: " + fileData.FileName, "OK");
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                }
                else
                {
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                    await DisplayAlert("Teachers of Substance", "File Error!", "OK");
                }
            }
            catch (Exception ex)
            {
                // The loader is hidden even if the failure happened before it was shown.
                DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                await DisplayAlert("Teachers of Substance", "Error!  [" + ex.Message + "]", "OK");
            }
        }
    }
}
