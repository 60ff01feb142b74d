/*
 * Shows HTML content for one medical record's care network in a web view. Each time the page
 * appears, it loads page texts and settings and then checks connectivity. When offline it shows an
 * alert. Otherwise it asks the care network service for the content and loads the model's
 * UrlHtmlContent into the web view.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.Models;

namespace TalmeDor.UK
{
    public class CareNetworkVIPPViewerPage : BaseContentPage
    {
        CYVIVANWebView _webView;
        private CareNetworkModel careNetworkModel;
        private int _medicalRecordId;

        public CareNetworkVIPPViewerPage(string medicalRecordId) : base(true)
		{
            _medicalRecordId = Convert.ToInt32(medicalRecordId);

            // The width comes from the stored screen width, which is 0 if that preference was
            // never saved. The height of 100 is a fixed request.
            _webView = new CYVIVANWebView()
            {
                WidthRequest = Preferences.Get("ScreenWidth", 0.0),
                HeightRequest = 100.0
            };
           
            base.Content = _webView;
		}

        protected override async void OnAppearing()
        {

            base.OnAppearing();
            // A new model is made on every appearance, so data from an earlier visit is not
            // carried over.
            careNetworkModel = new CareNetworkModel()
            {
                MedicalRecordId = _medicalRecordId
            };

            await Task.WhenAll(

               GetResourceGroupsAsync(new string[] { "CareNetworksGroup", "CommonGroup" }),

               GetSettingGroupsAsync(new string[] { "CommonGroup" })
            );



            if(!CheckInternetConnection())
            {
                await DisplayAlertMessageAsync(GetResourceValueByKey("NoInternetConectivityKey"), true); 
            }
            else
            {
                var baseService = new BaseService();
                var cultureInfoTask = baseService.GetCultureInfoAsync();

                await Task.WhenAll(
                GetResourceGroupsAsync(new string[] { "CareNetworksGroup" }),
                cultureInfoTask,
                new CareNetworksService().GetWebViewResultForCareNetwork(careNetworkModel)
                );

                // The HTML is read from the same model that was passed to the service call above.
                _webView.Source = new HtmlWebViewSource
                {
                    Html = careNetworkModel.UrlHtmlContent
                };

            }

            // This runs after both branches, so the indicator also clears when offline.
            App.ShowBusyIndicator = false;




        }


    }
}
