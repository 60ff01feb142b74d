/*
 * Builds the dashboard screen: a sync banner row above a scrolling grid of list views, whose
 * layout comes from dashboard settings fetched under the "DashboardPageGroup" key. OnAppearing
 * runs the steps in order: size the tiles, read the banner setting, render every configured view,
 * reveal the grid, then start server sync on a background thread. _dashboardPageData is shared
 * state: LoadPageUIDataAsync fills it, and the background sync reuses it and refetches only when
 * it is empty. RefreshView and ShowSyncProgress are public entry points that redraw a single
 * synced view or show the spinning sync banner while _backgroundSyncCount is above zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DashboardPage : BaseContentPage
    {
        /// <summary>
        /// Holds one rendered list view per dashboard setting. It stays hidden until the first load
        /// completes, and LoadPageUIDataAsync clears it before each reload.
        /// </summary>
        private Grid _mainBodyGrid;
        /// <summary>
        /// Banner row with the sync icon and message. Its visibility follows _backgroundSyncCount
        /// through ShowSyncProgress.
        /// </summary>
        private Grid _syncView;
        /// <summary>
        /// Filled in place by DashboardSettingsService. The background sync reuses the same
        /// instance, so a sync after a successful render needs no second fetch.
        /// </summary>
        private DashboardSettingsDTO _dashboardPageData = new DashboardSettingsDTO();
        private IDashboardViewManager _dashboardViewManager;
        private double _tileHeight;
        private CYVIVANLabel _progressLabel;
        private CYVIVANButton _addObservationBtn;
        private CYVIVANSvgImageView _progressImage;
        /// <summary>
        /// Non-null only while a rotation loop started by RotateProgress may be running.
        /// RotateProgress cancels it and sets it back to null when no syncs remain.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        private CancellationToken _token;
        private ScrollView _contentScroll;
        private Grid _masterGrid;
        /// <summary>
        /// Set once the first rotation starts, so later ShowSyncProgress calls only toggle the
        /// banner's visibility.
        /// </summary>
        private bool _isImageRotating = false;

        public DashboardPage() :
            base(true, null)
        {
            // Starts hidden so no half-rendered views show; OnAppearing makes it visible after
            // LoadPageUIDataAsync finishes.
            this._mainBodyGrid = new Grid
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                IsClippedToBounds = true,
                IsVisible = false,
            };
            this._mainBodyGrid.ColumnDefinitions.Add(
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Auto),
                    });
            this._mainBodyGrid.ColumnDefinitions.Add(
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Auto),
                    });

            // The bottom padding of 30 leaves room below the last tile when the list is scrolled
            // to the end.
            this._contentScroll = new ScrollView
            {
                Content = this._mainBodyGrid,
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString()),
                Padding = new Thickness(0, 0, 0, 30)
            };

            this._progressLabel = new CYVIVANLabel { Style = (Style)Application.Current.Resources["DarkBackgroundSmallLabelStyle"] };

            // Row 0 sizes to the sync banner and collapses when the banner is hidden; row 1 gives
            // all remaining height to the scrolling content.
            this._masterGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                   new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                   new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                }
            };

            this._progressImage = new CYVIVANSvgImageView(
                                    "Sync-Icon.svg",
                                    Utilities.Enums.SVGImageSize.Small,
                                    Utilities.Enums.SVGImageSize.Small,
                                    Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()))
            {
                HorizontalOptions = LayoutOptions.End,
            };

            // The star columns on both sides center the icon and label, which sit in the two
            // auto-width middle columns.
            this._syncView = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                ColumnDefinitions =
                {
                   new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                   new ColumnDefinition { Width = GridLength.Auto },
                   new ColumnDefinition { Width = GridLength.Auto },
                   new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },

                IsVisible = false,
                Style = (Style)Application.Current.Resources["progressGridStyle"],
            };

            this._syncView.Children.Add(this._progressImage, 1, 0);
            this._syncView.Children.Add(this._progressLabel, 2, 0);
            this._masterGrid.Children.Add(this._syncView, 0, 0);
            this._masterGrid.Children.Add(this._contentScroll, 0, 1);

            // A host app can plug in extra dashboard views by naming a type here. It is created
            // through its parameterless constructor, and the cast throws if the type does not
            // implement IDashboardViewManager.
            if (ClientIntializer.DashboardViewManager != null)
            {
                this._dashboardViewManager = (IDashboardViewManager)Activator.CreateInstance(ClientIntializer.DashboardViewManager);
            }

            Content = this._masterGrid;
        }

        protected override async void OnAppearing()
        {
            // While a notification target is pending, the page skips loading and sync entirely and
            // leaves the busy indicator untouched.
            if (App.NotificationTarget != string.Empty)
            {
                return;
            }

            App.ShowBusyIndicator = true;

            MasterPage.Instance.ShowFooter = true;

            base.OnAppearing();

            this.GridHeightCalculation();

            // Runs before the views load, so the banner text and visibility are set before the
            // user sees any content.
            await this.UpdateShowBackgroundSyncField();

            await this.LoadPageUIDataAsync();
            this._mainBodyGrid.IsVisible = true;

            // Execute the operations in background and not to disturb app prforemance.
            var backgroundWorkerThread = new Thread(() =>
            {
                // The returned task is not awaited here; the thread only starts the sync work.
                this.DoBackgroundoperationsAsync();
            });

            backgroundWorkerThread.IsBackground = true;
            // Try: where apartments are not supported the thread keeps its default state.
            backgroundWorkerThread.TrySetApartmentState(ApartmentState.MTA);
            backgroundWorkerThread.Start();

            // Clears the busy indicator once the UI has loaded, without waiting for the background
            // sync.
            App.ShowBusyIndicator = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Update flag to false as we do not require device pincode to navigate until user logs out
            Preferences.Set("IsComingFromPincodePage", false);
        }

        /// <summary>
        /// Ignores the x, y and width it is given and lays out from values stored in Preferences;
        /// each defaults to 0.0 if it was never saved.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var deviceIdiom = Device.Idiom;

            if (deviceIdiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(
                Preferences.Get("ScreenAnchorX", 0.0),
                Preferences.Get("ScreenAnchorY", 0.0),
                Preferences.Get("ScreenWidth", 0.0),
                Preferences.Get("ScreenHeight", 0.0));
            }
            else
            {
                // On phones the given height is reduced by the stored top safe-area inset, for
                // example 812 - 44 = 768, while tablets use the stored full screen height.
                base.LayoutChildren(
                    Preferences.Get("ScreenAnchorX", 0.0),
                    Preferences.Get("ScreenAnchorY", 0.0),
                    Preferences.Get("ScreenWidth", 0.0),
                    height - Preferences.Get("SafeAreaTopInsetProp", 0.0));
            }
        }

        /// <summary>
        /// Updates sync progress on UI thread.
        /// </summary>
        public void ShowSyncProgress()
        {
            // Read on the calling thread, so the banner reflects the count at call time even
            // though it updates later on the main thread.
            var isVisible = _backgroundSyncCount > 0;

            Device.BeginInvokeOnMainThread(() =>
            {
                if (!this._isImageRotating)
                {
                    this._isImageRotating = true;
                    this.RotateProgress();
                }

                this._syncView.IsVisible = isVisible;
            });
        }

        /// <summary>
        /// Refreshes the on-screen synced data onto the UI. 
        /// </summary>
        /// <param name="syncFrom">Source component which has finished the sync.</param>
        public async Task RefreshView(Pages syncFrom)
        {
            bool isViewFound = false;

            // Finds the child whose runtime type name equals the enum name, e.g.
            // Pages.ChatListView matches a ChatListView, and reloads only that child.
            foreach (View childView in this._mainBodyGrid.Children)
            {
                if (childView.GetType().Name == syncFrom.ToString())
                {
                    switch (syncFrom)
                    {
                        case Pages.AppointmentListView:
                            isViewFound = true;
                            var appointmentListView = childView as AppointmentListView;
                            await appointmentListView.LoadUIDataAsync(true);
                            break;

                        case Pages.ChatListView:
                            isViewFound = true;
                            var messageListView = childView as ChatListView;
                            await messageListView.LoadUIDataAsync(true);
                            break;

                        case Pages.EducationListView:
                            isViewFound = true;
                            var educationListView = childView as EducationListView;
                            await educationListView.LoadUIDataAsync(true);
                            break;

                        case Pages.FilesListView:
                            isViewFound = true;
                            var filesListView = childView as FilesListView;
                            await filesListView.LoadUIDataAsync();
                            break;

                        case Pages.TasksListView:
                            isViewFound = true;
                            var tasksListView = childView as TasksListView;
                            await tasksListView.LoadUIDataAsync(true);
                            break;

                        case Pages.MenuListView:
                            isViewFound = true;
                            var menuListView = childView as MenuListView;
                            await menuListView.LoadUIDataAsync();
                            break;

                        default:
                            // Views the dashboard does not know go to the plug-in manager. If it
                            // returns false or is absent, the search goes on to later children.
                            if (this._dashboardViewManager != null)
                            {
                                isViewFound = await this._dashboardViewManager.RefreshViewAsync(childView, syncFrom);
                            }

                            break;
                    }

                    if (isViewFound)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Executes required background operations to sync the latest data from server.
        /// </summary>
        /// <returns>No value.</returns>
        private async Task DoBackgroundoperationsAsync()
        {
            // True until the IsFirstSyncComplete preference has been set; this value goes to every
            // SyncDataAsync call below.
            var isFirstTimeDashboardLoad = !Preferences.Get("IsFirstSyncComplete", false);

            // Update the flag to mark the initial login started.
            if (isFirstTimeDashboardLoad)
            {
                var userPreferenceService = new UserPreferencesService();
                userPreferenceService.UpdateAppLaunchStatus(AppLaunchStatus.AfterDashboard);
            }

            // Sync data only when the user moves after successful secure PIN code validation(occurs during application open from background)
            // or when the user tries to login and before entering security PIN code, since the security PIN code will be configured during the login process
            if (Preferences.Get("IsComingFromPincodePage", false) && this.CheckInternetConnection())
            {
                // Fetches settings again only if the UI load left none, for example after a failed
                // fetch.
                if (this._dashboardPageData.DashboardSettings == null || this._dashboardPageData.DashboardSettings.Count < 1)
                {
                    var dashboardSettingsService = new DashboardSettingsService();
                    await dashboardSettingsService.GetDashboardSettingsAsync(this._dashboardPageData, "DashboardPageGroup");
                }

                // The user profile is always synced first in the list, even when no dashboard
                // settings exist.
                var dashboardSettings = new List<DashboardSettingModel>
                {
                    new DashboardSettingModel { ToDisplay = Pages.UserProfileView },
                };

                if (this._dashboardPageData.DashboardSettings?.Count > 0)
                {
                    dashboardSettings.AddRange(this._dashboardPageData.DashboardSettings);
                }

                // Import/sync data from server for all dashboard views except immunisations.
                await Task.WhenAll(dashboardSettings.Where(setting => setting.ToDisplay != Pages.ImmunisationListView)
                                   .Select(setting => this.SyncDataAsync(
                                                            setting.ToDisplay,
                                                            isFirstTimeDashboardLoad,
                                                            ServiceSyncGroups.DashboardPageSyncGroup,
                                                            ServiceSyncGroups.DashboardPageSyncJobGroup)));
            }
        }

        /// <summary>
        /// Method to render the views.
        /// </summary>
        private async Task LoadPageUIDataAsync()
        {
            var dashboardSettingsService = new DashboardSettingsService();
            await dashboardSettingsService.GetDashboardSettingsAsync(this._dashboardPageData, "DashboardPageGroup");

            // Removes previous children and rows so repeated appearances do not stack duplicate
            // views.
            this._mainBodyGrid.Children.Clear();
            this._mainBodyGrid.RowDefinitions.Clear();
            if (this._addObservationBtn != null)
            {
                this._masterGrid.Children.Remove(this._addObservationBtn);
            }

            // Views render only when the fetch succeeded and returned at least one setting;
            // otherwise a single NoResultView shows the service's error description.
            if (this._dashboardPageData.ErrorCode == ErrorCodes.NoError && this._dashboardPageData.DashboardSettings?.Count > 0)
            {
                // The views render concurrently. Each call adds its row before awaiting, and each
                // child's position comes from its Sequence, not from the order in which it
                // finishes.
                await Task.WhenAll(this._dashboardPageData.DashboardSettings.Select(viewSetting => this.RenderViewsAsync(viewSetting)));

                if (this._addObservationBtn != null)
                {
                    // Placed in the master grid's content row, so it overlays the scroll view
                    // rather than scrolling with it.
                    this._masterGrid.Children.Add(this._addObservationBtn, 0, 1);
                }
            }
            else
            {
                this._mainBodyGrid.Children.Add(new NoResultView(
                    "Home.svg",
                    this._dashboardPageData.ErrorDescription));
            }
        }

        /// <summary>
        /// Renders the view described by the given dashboard setting.
        /// </summary>
        /// <param name="setting">Dashboard setting of the view to render.</param>
        /// <returns>No value.</returns>
        private async Task RenderViewsAsync(DashboardSettingModel setting)
        {
            // Adds one auto-height row per setting. The child itself is placed at row 2 *
            // Sequence, so Sequence 3 lands in row 6.
            this._mainBodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            switch (setting.ToDisplay)
            {
                case Pages.TasksListView:
                    var tasksListView = new TasksListView(setting.NoOfRecords, setting.SettingKey);
                    await tasksListView.LoadUIDataAsync(false);
                    this._mainBodyGrid.RowSpacing = 0.3;
                    this._mainBodyGrid.Children.Remove(tasksListView);
                    this._mainBodyGrid.Children.Add(tasksListView, 0, 2 * setting.Sequence);
                    break;

                case Pages.AppointmentListView:
                    var appointmentListView = new AppointmentListView(setting.NoOfRecords, setting.SettingKey);
                    await appointmentListView.LoadUIDataAsync(false);
                    this._mainBodyGrid.RowSpacing = 0.3;
                    this._mainBodyGrid.Children.Add(appointmentListView, 0, 2 * setting.Sequence);
                    break;

                case Pages.ChatListView:
                    var messageListView = new ChatListView(setting.NoOfRecords, setting.SettingKey);
                    await messageListView.LoadUIDataAsync(false);
                    this._mainBodyGrid.RowSpacing = 0.3;
                    this._mainBodyGrid.Children.Add(messageListView, 0, 2 * setting.Sequence);
                    break;

                case Pages.MenuListView:
                    var menuListView = new MenuListView(setting.NoOfRecords, setting.SettingKey, new BaseContentPage(true, null));
                    await menuListView.LoadUIDataAsync();
                    this._mainBodyGrid.RowSpacing = 0.3;
                    this._mainBodyGrid.Children.Add(menuListView, 0, 2 * setting.Sequence);
                    break;

                case Pages.EducationListView:
                    // The education list is the only built-in view that does not set RowSpacing.
                    var educationListView = new EducationListView(setting.NoOfRecords, setting.SettingKey, null);
                    await educationListView.LoadUIDataAsync(false);
                    this._mainBodyGrid.Children.Add(educationListView, 0, 2 * setting.Sequence);
                    break;

                case Pages.FilesListView:
                    var filesListView = new FilesListView(setting.NoOfRecords, setting.SettingKey);
                    await filesListView.LoadUIDataAsync();
                    this._mainBodyGrid.RowSpacing = 0.3;
                    this._mainBodyGrid.Children.Add(filesListView, 0, 2 * setting.Sequence);
                    break;

                default:
                    if (this._dashboardViewManager != null)
                    {
                        // Unknown setting types go to the plug-in manager; a null result adds
                        // nothing to the grid.
                        var customView = await this._dashboardViewManager.RenderViewAsync(setting);
                        if (customView != null)
                        {
                            this._mainBodyGrid.Children.Add(customView, 0, 2 * setting.Sequence);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Calculates the height based on the device used.
        /// </summary>
        /// <returns>No value.</returns>
        private void GridHeightCalculation()
        {
            // Picks a base tile height for tablets, phones taller than 600, and other phones, each
            // through GenericMethods.GetPlatformSpecificValue.
            var deviceIdiom = Device.Idiom;
            if (deviceIdiom == TargetIdiom.Tablet)
            {
                this._tileHeight = GenericMethods.GetPlatformSpecificValue(143, 260, 126);
            }
            else if (Preferences.Get("ScreenHeight", 0.0) > 600)
            {
                this._tileHeight = GenericMethods.GetPlatformSpecificValue(208, 145, 126);
            }
            else
            {
                this._tileHeight = GenericMethods.GetPlatformSpecificValue(208, 157, 126);
            }

            // Enforces a minimum of 20% of the stored screen height: with ScreenHeight 700, any
            // base value below 140 becomes 140.
            this._tileHeight = (Preferences.Get("ScreenHeight", 0.0) * 0.2) > this._tileHeight ? (Preferences.Get("ScreenHeight", 0.0) * 0.2) : this._tileHeight;
        }

        /// <summary>
        /// Used to provide the rotate effect to the progress image.
        /// </summary>
        private void RotateProgress()
        {
            // A new loop starts only when no token source exists, so repeated calls while syncing
            // do not stack rotations.
            if (_backgroundSyncCount > 0)
            {
                if (this._tokenSource == null)
                {
                    this._tokenSource = new CancellationTokenSource();
                    this._token = this._tokenSource.Token;

                    Task.Factory.StartNew(async () =>
                    {
                        while (_backgroundSyncCount > 0)
                        {
                            // Each turn spins the icon 360 degrees in 800 ms, then snaps it back
                            // to 0 instantly so the next turn starts fresh; this repeats while
                            // syncs are pending.
                            await this._progressImage.RotateTo(360, 800, Easing.Linear);
                            await this._progressImage.RotateTo(0, 0);
                        }
                    }, this._token);
                }
            }
            else
            {
                if (this._tokenSource != null)
                {
                    this._tokenSource.Cancel();
                    this._tokenSource = null;
                }
            }
        }

        /// <summary>
        /// Updates the flag indicating whether to show background sync notification.
        /// </summary>
        private async Task UpdateShowBackgroundSyncField()
        {
            var settingsService = new SettingsService();
            var showBackgroundSyncOnAppRelaunchValue = await settingsService.GetSettingsValueByKeyAsync("ShowBackgroundSyncMessageKey");

            // A missing or blank value counts as false. Convert.ToBoolean accepts "True"/"False"
            // in any case and throws FormatException on other text.
            _showBackgroundSync = !string.IsNullOrWhiteSpace(showBackgroundSyncOnAppRelaunchValue) && Convert.ToBoolean(showBackgroundSyncOnAppRelaunchValue);

            var resourceService = new ResourceService();
            this._progressLabel.Text = await resourceService.GetResourceValueByKeyAsync("BackgroundSyncMessageKey");

            // The banner is shown again when a sync that started earlier is still running on
            // reappearance, if the setting shows it at all (only then do later syncs hide it).
            if (_showBackgroundSync && _backgroundSyncCount > 0)
            {
                this.ShowSyncProgress();
            }
        }
    }
}
