/*
 * Shows patient files in a list control that it builds from its own data. LoadUIDataAsync fills
 * _patientFilesData through FileService, then queues rendering on the main thread. A record count
 * above -1 gives a dashboard block with a header, no scrolling and a height fitted to the rows; -1
 * gives a full list or a no-result view. Each successful render keeps a single tap handler, which
 * opens the tapped file, and UnLoadUIData detaches it.
 */
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using ListView = Xamarin.Forms.ListView;

namespace TalmeDor.UK
{
    public class FilesListView : CYVIVANListView
    {
        #region Private members

        private readonly FilesDTO _patientFilesData = new FilesDTO();
        private readonly string _settingKey;

        #endregion Private members

        #region Constructor

        public FilesListView(int recordCount, string settingKey = null)
        {
            // The record count lives on the DTO, so both the file service and rendering read it
            // from there.
            _patientFilesData.RecordCount = recordCount;
            _settingKey = settingKey;
            Style = (Style)Application.Current.Resources["ListView2RowStyle"];
            Footer = GenericMethods.GetPlatformSpecificValue("");
            On<iOS>().SetSeparatorStyle(SeparatorStyle.FullWidth);
        }

        #endregion Constructor

        #region internal methods

        public async Task LoadUIDataAsync()
        {
            //Get files data from cache or from the service
            await new FileService().GetFilesAsync(_patientFilesData).ConfigureAwait(true);

            //Render Page UI now;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                RenderUIAsync();
            });
        }

        internal void UnLoadUIData()
        {
            ItemTapped -= OnFileClickAsync;
        }

        #endregion internal methods

        #region Private Methods

        private void RenderUIAsync()
        {
            // Clearing the items first means a failed reload shows no leftover rows from an
            // earlier load.
            ItemsSource = null;
            if (_patientFilesData.RecordCount > -1)
            {
                Header = new DashboardListHeaderView(_patientFilesData.ListTitle, _settingKey, false);
                // The dashboard block never scrolls or pulls to refresh; its height is set to fit
                // its rows.
                IsPullToRefreshEnabled = IsScrollEnabled = false;
            }

            if (_patientFilesData.ErrorCode == Utilities.Enums.ErrorCodes.NoError
                && _patientFilesData?.Files.Count > 0)
            {
                ItemTemplate = new DataTemplate(typeof(FileViewCell));
                ItemsSource = _patientFilesData?.Files;
                Footer = GenericMethods.GetPlatformSpecificValue("");
                // This handler is attached once per successful render, replacing any earlier one;
                // it is also removed by UnLoadUIData.
                ItemTapped -= OnFileClickAsync;
                ItemTapped += OnFileClickAsync;

                if (_patientFilesData.RecordCount > -1)
                {
                    VerticalScrollBarVisibility = ScrollBarVisibility.Never;
                    // With 4 files, RowHeight 50 and a ListView1RowHeightStyle of 40 the request
                    // is 4*50+40 = 240.
                    HeightRequest = _patientFilesData.Files.Count * RowHeight +
                       Convert.ToInt32(Application.Current.Resources["ListView1RowHeightStyle"]);
                }
                else
                {
                    // -1 removes the explicit height so the full list takes its natural size.
                    HeightRequest = -1;
                }
            }
            else
            {
                // Any record count other than -1 shows the error as a footer label and reserves
                // one row plus the style height.
                if (_patientFilesData?.RecordCount != -1)
                {
                    Footer = new CYVIVANLabel
                    {
                        Style = (Style)Application.Current.Resources["noRecordsLabelStyle"],
                        Text = _patientFilesData?.ErrorDescription
                    };

                    HeightRequest = RowHeight + Convert.ToInt32(Application.Current.Resources["ListView1RowHeightStyle"]);
                }
                else
                {
                    // The full list collapses its rows and shows only the no-result footer with
                    // the error text.
                    HeightRequest = 0;
                    Footer = new NoResultView("No-files-icon.svg", _patientFilesData?.ErrorDescription);
                }
            }
        }

        /// <summary>
        /// Opens menu key M150 with the tapped file's PatientFileID as the parameter; the busy
        /// indicator is switched on here but not switched off in this method.
        /// </summary>
        private async void OnFileClickAsync(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
            App.ShowBusyIndicator = true;
            await MasterPage.Instance.PushPageByMenuKeyAsync("M150",
                await new GenericMethods().GenerateParamAsync(Convert.ToString((e.Item as FileModel).PatientFileID)));
        }

        #endregion Private Methods
    }

}
