/*
 * Fetches a job list from the web service and shows it as a single-column list. When the page
 * appears, RefreshData downloads the JSON and caches it in the application properties under
 * "job_list". DisplayData only reads that cache, so it can rebind the list without a network call.
 * Two click handlers open other pages.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace ralvoria.Views {
	using ralvoria.Model;
	using ralvoria.Libraries;

	public partial class SchoolJobList : ContentPage {
		public SchoolJobList() {
			InitializeComponent();
			
		}

		HttpClient _client = new HttpClient();

		string sub_code = "-";
		string sub_name = "-";
		protected async override void OnAppearing() {
			base.OnAppearing();

			try {
                // Any exception from the fetch or the binding is swallowed, so the page just stays
                // as it is.
                await RefreshData();
                // Rebinds from the cache even when offline, so a list stored on an earlier visit
                // still shows.
                DisplayData();
            } catch (Exception) {

			}
		}
        
		
		async System.Threading.Tasks.Task RefreshData() {
			if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected) {
                try {
					DependencyService.Get<ILoadingPageService>().InitLoadingPage(new LoadingIndicatorPage());
					DependencyService.Get<ILoadingPageService>().ShowLoadingPage();

					var url = MobileConfig.GetWebAddress() + string.Format("api.aspx?data=joblist");

                    var rsp = await _client.GetStringAsync(url);
                    // Stores the raw response text, not parsed items, so DisplayData can parse it
                    // on every appearance.
                    Application.Current.Properties["job_list"] = rsp;
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();

                    DisplayData();
                } catch (Exception) {
					// Hides the loading page on failure too, so it does not stay on screen.
					DependencyService.Get<ILoadingPageService>().HideLoadingPage();
				}
			} else {
				await DisplayAlert("Warning", "No Internet Connection", "OK");
			}
		}
		void DisplayData() {
			if (!Application.Current.Properties.ContainsKey("job_list") || Application.Current.Properties["job_list"] == null) {
				// Seeds an empty JSON array, so deserializing gives an empty list instead of
				// failing.
				Application.Current.Properties["job_list"] = "[]";
			}

			var jobs = new List<JobModel>(JsonConvert.DeserializeObject<List<JobModel>>(Application.Current.Properties["job_list"].ToString()));
			jobListing.FlowItemsSource = jobs;
			jobListing.FlowUseAbsoluteLayoutInternally = true;
			jobListing.FlowColumnCount = 1;
			jobListing.FlowRowBackgroundColor = Color.Transparent;
			jobListing.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Proportional;
		}

		async void featuredList_FlowItemTapped(object sender, ItemTappedEventArgs e) {
			var p = (JobModel)e.Item;
		}
		void ProductsTapped(object sender, EventArgs e) {
		}

		async void cmdNew_Clicked(object sender, EventArgs e) {
			await Navigation.PushAsync(new ContentUpload());
		}

		void cmdLogout_Clicked(object sender, EventArgs e) {
		}

		async void cmdNewJob_Clicked(object sender, EventArgs e) {
			await Navigation.PushAsync(new NewJob());
		}
	}
}
