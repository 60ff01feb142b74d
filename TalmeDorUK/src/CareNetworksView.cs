/*
 * Shows care networks in a recycling list view that fills the whole view. LoadUIDataAsync fetches
 * networks for the given record count, then continues on the main thread. A count above -1 adds a
 * dashboard header and turns off scrolling, while -1 sets the page title instead. The list is then
 * filled, or the footer shows the error text. Tapping a row opens the matching medical record
 * page.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;

namespace TalmeDor.UK
{
    public class CareNetworksView : ContentView
    {
        private CYVIVANListView _medicalRecordsListView;
        private readonly string _settingKey;
        private readonly int _recordCount;
        /// <summary>
        /// Passed to the service on each fetch and read afterwards to fill the list.
        /// </summary>
        private readonly CareNetworksDTO careNetworksModel;
        public CareNetworksView(int recordCount, string settingKey = null)
        {
            _settingKey = settingKey;
            _recordCount = recordCount;
            careNetworksModel = new CareNetworksDTO();
            // RecycleElement reuses cells for new rows as the list scrolls.
            _medicalRecordsListView = new CYVIVANListView(ListViewCachingStrategy.RecycleElement)
            {
                Style = (Style)Application.Current.Resources["ListView2RowStyle"],
                ItemTemplate = new DataTemplate(typeof(CareNetworkViewCell))
            };
            _medicalRecordsListView.On<iOS>().SetSeparatorStyle(SeparatorStyle.FullWidth);
            Content = _medicalRecordsListView;
        }

        public async Task LoadUIDataAsync(bool isRefreshRequest)
        {
            // All UI changes wait for this fetch to finish.
            await new CareNetworksService().GetCareNetworksListAsync(careNetworksModel, _recordCount).ConfigureAwait(true);

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // Above -1 means dashboard mode, with a header and a list that does not scroll; -1
                // means full page, where the list title becomes the page title.
                if (_recordCount > -1)
                {
                    _medicalRecordsListView.Header = new DashboardListHeaderView(careNetworksModel.ListTitle, _settingKey, false);
                    _medicalRecordsListView.IsScrollEnabled = false;
                }
                else
                {
                    await MasterPage.Instance.SetPageTitle(careNetworksModel.ListTitle, null, null, null).ConfigureAwait(true);
                }

                if (careNetworksModel.ErrorCode == Utilities.Enums.ErrorCodes.NoError && careNetworksModel.CareNetworksList?.Count > 0)
                {
                    _medicalRecordsListView.Footer = GenericMethods.GetPlatformSpecificValue<string>(string.Empty, null, null);
                    _medicalRecordsListView.ItemsSource = careNetworksModel.CareNetworksList;
                    _medicalRecordsListView.ItemTapped += OnMedicalRecordItemTapped;
                }
                else
                {
                    // Clearing ItemsSource removes rows from an earlier load before the error
                    // footer is shown.
                    _medicalRecordsListView.ItemsSource = null;

                    // Any count other than -1 shows a plain label; only full-page mode gets the
                    // empty-state view with an icon.
                    if (_recordCount != -1)
                    {
                        _medicalRecordsListView.Footer = new CYVIVANLabel { Style = (Style)Application.Current.Resources["noRecordsLabelStyle"], Text = careNetworksModel.ErrorDescription };
                    }
                    else
                    { 
                        _medicalRecordsListView.Footer = new NoResultView("no-chat-icon.svg", careNetworksModel.ErrorDescription);
                    }
                }
            });
        }

        private async void OnMedicalRecordItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((CYVIVANListView)sender).SelectedItem = null;
            App.ShowBusyIndicator = true;

            // The tapped item is cast to CareNetworkModel, and its MedicalRecordId becomes the
            // parameter for page M47. The busy indicator switched on above is not switched off
            // here.
            var param = await new GenericMethods().GenerateParamAsync(System.Convert.ToString((e.Item as CareNetworkModel).MedicalRecordId)).ConfigureAwait(true);
            await MasterPage.Instance.PushPageByMenuKeyAsync("M47", param).ConfigureAwait(true);
        }
    }
}
