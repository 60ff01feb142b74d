/*
 * Shows appointments inside a stack layout that stays hidden until the first load finishes. The
 * owner creates the view with a record count and then calls LoadUIDataAsync. That method fetches
 * appointments and resource groups together, then rebuilds the layout on the main thread. A count
 * of -1 gives a full page with optional filter tabs, and any other count gives a fixed-height
 * dashboard block under a header. A stored appointment id takes priority and opens that
 * appointment instead. Tapping a tab stores its index and reloads, and UnLoadUIActions detaches
 * the row tap handler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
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
    public class AppointmentListView : ContentView
    {
        private readonly StackLayout _mainLayout;
        private readonly CYVIVANListView _appointmentsListView;
        private readonly BaseContentPage _baseContent = new BaseContentPage(true);
        private readonly AppointmentsService _serviceInstance = new AppointmentsService();
        /// <summary>
        /// Passed to the service on each fetch and read afterwards to build the layout; the same
        /// instance is reused across loads.
        /// </summary>
        private readonly AppointmentsDTO _appointmentsData = new AppointmentsDTO();
        /// <summary>
        /// -1 selects full-page mode with tabs and scrolling; any value above -1 selects dashboard
        /// mode, where the list sits under a header and does not scroll. The value is also sent to
        /// the service with each fetch.
        /// </summary>
        private readonly int _recordCount;
        private readonly string _settingKey;
        /// <summary>
        /// Index of the active tab, sent to the service on every fetch; it starts at 0, so the
        /// first tab is highlighted when the tabs are first built, and changes only when a tab is
        /// tapped.
        /// </summary>
        private int _selectedTabIndex;
        private Grid _tabGrid;

        internal AppointmentListView(int recordCount, string settingKey)
        {
            _recordCount = recordCount;
            _settingKey = settingKey;
            // Hidden until a load completes, so an empty or half-built layout is never shown.
            _mainLayout = new StackLayout { Style = (Style)Application.Current.Resources["defaultEndToEndLayoutStyle"], IsVisible = false };
            _appointmentsListView = new CYVIVANListView
            {
                Style = (Style)Application.Current.Resources["ListView2RowStyle"],
                ItemTemplate = new DataTemplate(typeof(AppointmentViewCell)),
                IsVisible = true
            };
            _appointmentsListView.On<iOS>().SetSeparatorStyle(SeparatorStyle.FullWidth);
            Content = _mainLayout;
        }

        internal async Task LoadUIDataAsync(bool isRefreshRequest)
        {
            // Both fetches run at the same time, and both must finish before any UI is built.
            await Task.WhenAll(
                _serviceInstance.GetAppointmentsPageDataAsync(isRefreshRequest, _recordCount, _selectedTabIndex, _appointmentsData), 
                MasterPage.Instance.GetResourceGroupsAsync("VideoConsultPageGroup")).ConfigureAwait(true);

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // A non-empty stored id means the app was opened for one appointment, so its page
                // is opened and the list is not rebuilt on this load.
                if (!string.IsNullOrEmpty(Preferences.Get("AppointmentIdKey", string.Empty)))
                {
                    var notificationManager = DependencyService.Get<INotificationService>();
                    // The stored id must parse as an int or Convert.ToInt32 throws. Notifications
                    // under the id and under its negative are both cancelled, e.g. id 42 cancels
                    // 42 and -42.
                    notificationManager.Cancel(Convert.ToInt32(Preferences.Get("AppointmentIdKey", string.Empty)));
                    notificationManager.Cancel(Convert.ToInt32(Preferences.Get("AppointmentIdKey", string.Empty)) * -1);
                    await MasterPage.Instance.PushPageByMenuKeyAsync("M138", await new GenericMethods().GenerateParamAsync(Convert.ToString(Preferences.Get("AppointmentIdKey", string.Empty)))).ConfigureAwait(true);
                    // Clearing the key stops the next load from opening the same appointment
                    // again.
                    Preferences.Set("AppointmentIdKey", string.Empty);
                }
                else
                {
                    // Tabs are built only on the first full-page load and only when there are at
                    // least two task keys; refresh loads, including tab taps, keep the existing
                    // header.
                    if (!isRefreshRequest && _recordCount == -1)
                    {
                        if (_appointmentsData?.TaskResourceKeys?.Count > 1)
                        {
                            CreatePageTabAsync();
                        }
                    }

                    if (_recordCount > -1)
                    {
                        // Dashboard mode always starts from an empty layout with the header first,
                        // so repeated loads do not stack headers.
                        _mainLayout.Children?.Clear();
                        _mainLayout.Children.Add(new DashboardListHeaderView(_appointmentsData.ListTitle, _settingKey, false));
                        _appointmentsListView.IsScrollEnabled = false;
                    }

                    if (_appointmentsData.ErrorCode == Utilities.Enums.ErrorCodes.NoError && _appointmentsData.Appointments?.Count > 0)
                    {
                        if (_recordCount == -1)
                        {
                            // Full-page mode clears the layout just before adding the list.
                            _mainLayout.Children.Clear();
                        }

                        _appointmentsListView.Footer = GenericMethods.GetPlatformSpecificValue<string>(string.Empty, null, null);

                        // Setting null first makes the list rebind even when the same collection
                        // instance is assigned again.
                        _appointmentsListView.ItemsSource = null;
                        _appointmentsListView.ItemsSource = _appointmentsData.Appointments;

                        // The list is sized to show every row without scrolling, e.g. 4
                        // appointments with RowHeight 70 give a height of 280.
                        _appointmentsListView.HeightRequest = _appointmentsData.Appointments.Count * _appointmentsListView.RowHeight;

                        _mainLayout.Children.Add(_appointmentsListView);
                        // Removing before adding keeps a single subscription however many times
                        // the view is loaded.
                        _appointmentsListView.ItemTapped -= OnAppointmentClickAsync;
                        _appointmentsListView.ItemTapped += OnAppointmentClickAsync;
                    }
                    else
                    {
                        // Dashboard mode shows the error text as a label under the header;
                        // full-page mode adds the list, with its tab header, and puts an
                        // empty-state view in the footer.
                        if (_recordCount > -1)
                        {
                            _mainLayout.Children.Add(new CYVIVANLabel { Style = (Style)Application.Current.Resources["noRecordsLabelStyle"], Text = _appointmentsData.ErrorDescription });
                        }
                        else
                        {
                            _mainLayout.Children.Add(_appointmentsListView);

                            _appointmentsListView.ItemsSource = null;
                            _appointmentsListView.Footer = new NoResultView("NoAppoinment_Icon.svg", _appointmentsData.ErrorDescription);
                        }
                    }

                    _mainLayout.IsVisible = true;
                }
            });
            // Runs as soon as the UI work is queued, which can be before that work has run.
            App.NotificationTarget = string.Empty;
        }

        internal void UnLoadUIActions()
        {
            // Call when the view goes away, so row taps on the list no longer reach this view.
            _appointmentsListView.ItemTapped -= OnAppointmentClickAsync;
        }

        private void CreatePageTabAsync()
        {
            _tabGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0, BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString()) };
            // Rows for (Tabs, Tab Indicator)
            _tabGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _tabGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (var index = 0; index < _appointmentsData.TaskResourceKeys.Count; index++)
            {
                // Each task key gets one column with an equal share of the stored screen width,
                // e.g. 360 across 3 tabs gives 120 each; if no width is stored, the default 0
                // gives zero-width columns.
                _tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Convert.ToDouble(Preferences.Get("ScreenWidth", 0D)) / _appointmentsData.TaskResourceKeys.Count) });
                _tabGrid.Children.Add(GenerateTabsContent(_appointmentsData.TaskResourceKeys[index], index), index, 0);
                // Only the stored selected tab starts selected. Its bar is 3 high in the enabled
                // color, and the other bars are 0 high.
                _tabGrid.Children.Add(new BoxView
                {
                    HeightRequest = index == _selectedTabIndex ? 3 : 0,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Color = index == _selectedTabIndex ? Color.FromHex(Application.Current.Resources["TabEnabledColor"].ToString()) : Color.FromHex(Application.Current.Resources["TabDisabledColor"].ToString())
                }, index, 1);
            }
            // The tab grid is the list header, so it shows only while the list itself is in the
            // layout.
            _appointmentsListView.Header = _tabGrid;
        }

        /// <summary>
        /// Clearing the selection lets the same row be tapped again. Only video appointments with a
        /// positive id open a page, and other taps do nothing. The busy indicator is switched on
        /// here and is not switched off.
        /// </summary>
        private async void OnAppointmentClickAsync(object sender, ItemTappedEventArgs e)
        {
            ((CYVIVANListView)sender).SelectedItem = null;
            var selectedRecord = e.Item as AppointmentModel;
            if (selectedRecord?.AppointmentID > 0 && selectedRecord.AppointmentType == Utilities.Enums.AppointmentTypes.Video)
            {
                App.ShowBusyIndicator = true;
                await MasterPage.Instance.PushPageByMenuKeyAsync("M138", await new GenericMethods().GenerateParamAsync(Convert.ToString(selectedRecord.AppointmentID))).ConfigureAwait(true);
            }
        }

        private CYVIVANLabel GenerateTabsContent(System.Collections.Generic.KeyValuePair<string, string> resourceData, int index)
        {
            // StyleId holds the resource key, so a tap can find the tab's position in TabSettings;
            // Text shows the value.
            var returnResult = new CYVIVANLabel
            {
                Style = (index == _selectedTabIndex) ? (Style)Application.Current.Resources["selectedTabStyle"] : (Style)Application.Current.Resources["TabSmallLabelStyle"],
                StyleId = resourceData.Key,
                Text = resourceData.Value,
                HeightRequest = 55
            };
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += ContentItemTappedAsync;
            returnResult.GestureRecognizers.Add(tapGestureRecognizer);
            return returnResult;
        }

        private async void ContentItemTappedAsync(object sender, EventArgs e)
        {
            CYVIVANLabel clickedContentView = sender as CYVIVANLabel;
            App.ShowBusyIndicator = true;
            _baseContent.ResetListTab(clickedContentView, _tabGrid);
            // Takes the first TabSettings entry that starts with the tapped key; FindIndex returns
            // -1 when none match, and that value goes to the service as is.
            _selectedTabIndex = _appointmentsData.TabSettings.FindIndex(x => x.StartsWith(clickedContentView.StyleId));
            // A refresh load keeps the tab header built earlier and reloads only the list content
            // with the new index.
            await LoadUIDataAsync(true).ConfigureAwait(true);     
            App.ShowBusyIndicator = false;
        }
    }
}
