/*
 * Shows a gradient splash and, each time it appears, runs the app's startup sequence, then sets
 * Application.Current.MainPage to the page that sequence settles on. OnAppearing sets the order:
 * theme flag, encryption key, database, screen dimensions, time offset, launch status, config
 * checks, then an online or offline path and finally the authentication check. The helpers record
 * their outcome in the shared _redirectionPage field, and later steps run only while it still
 * equals Pages.InitializationPage, so once a step picks a destination the rest are skipped.
 * PageNavigationDecision reads the field last. Screen sizes and many flags pass between steps
 * through Xamarin.Essentials Preferences.
 */
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK
{
    public class InitializationPage : BaseContentPage
    {
        #region Attributes

        /// <summary>
        /// Destination chosen by the startup steps; Pages.InitializationPage is read as "nothing
        /// decided yet", and PageNavigationDecision acts on whatever value is left at the end.
        /// </summary>
        Pages _redirectionPage;
        /// <summary>
        /// Launch status read once in OnAppearing; it decides whether user data is reset, whether
        /// config is verified, whether offline use is checked and whether jailbreak detection runs.
        /// </summary>
        AppLaunchStatus _appLaunchStatus;
        /// <summary>
        /// Filled only when several languages must be offered, then handed to
        /// LanguageSelectionPage.
        /// </summary>
        LanguageDTO _languages;
        /// <summary>
        /// When true, the UTC offset refresh, the language check and the app version test in
        /// RunAppOnlineAsync are skipped, and localization resources are always synced.
        /// </summary>
        bool _isFromLanguagePage;
        UserPreferencesService _userPrefServiceInstance = new UserPreferencesService();
        /// <summary>
        /// Copy of App.LastPageBeforeSleep taken before OnAppearing overwrites it, so the
        /// authentication check can still see where the app was.
        /// </summary>
        string _lastPageBeforeSleep = string.Empty;
        const string GRADIENT_COLOR_START = "#1D4C84";
        const string GRADIENT_COLOR_END = "#0D274B";

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the flag and builds the splash view; all startup work waits for OnAppearing.
        /// The logo file differs between Android and other platforms.
        /// </summary>
        public InitializationPage(bool isFromLanguagePage = false) : base(true, null)
        {
            _isFromLanguagePage = isFromLanguagePage;

            Content = new CYVIVANGradientBackgroundView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                StartColor = Color.FromHex(GRADIENT_COLOR_START),
                EndColor = Color.FromHex(GRADIENT_COLOR_END),
                GradientStartPosition = GradientPosition.Start.ToString(),
                Content = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Source = Device.RuntimePlatform == "Android" ? "Login_Logo.png" : "SplashIcon.png"
                }
            };
        }

        #endregion

        #region Page Life Cycle

        protected async override void OnAppearing()
        {
            App.ShowBusyIndicator = true;
            base.OnAppearing();

            // Stored so that pages built later can read the theme from Preferences without calling
            // the platform service again.
            bool funcResult = await DependencyService.Get<IApplicationInfo>().IsDarkThemeAsync();
            Preferences.Set("IsDarkThemeEnabled", funcResult);

            // The key must exist before the database is opened; any failure from here on makes
            // funcResult false and sends the user to RestartAppPage.
            funcResult = await new AuthService().GenerateEncriptionKey();

            //initializing database if not exists (after generating DB encryption key)
            if (funcResult)
            {
                funcResult = await new DatabaseService().InitializeDatabaseAsync();
            }

            if (funcResult)
            {
                _cancellationTokenSourceInstance = new CancellationTokenSource();
                // The previous value is kept in the field first, because the next line replaces it
                // with this page's name.
                _lastPageBeforeSleep = App.LastPageBeforeSleep;
                App.LastPageBeforeSleep = "InitializationPage";

                // Relies on the width and height that OnSizeAllocated stored in Preferences.
                await CalculateScreenDimensionsAsync();


                if (!_isFromLanguagePage)
                {
                    // With an offset already stored, the refresh is started without being awaited,
                    // so startup does not wait for the server; with no stored offset it is
                    // awaited.
                    if (Preferences.ContainsKey("UtcToLocalTimeDiff"))
                    {
                        new DataSyncService().CalculateUtcDiffAsync(App.HttpClientInstance);
                    }
                    else
                    {
                        await new DataSyncService().CalculateUtcDiffAsync(App.HttpClientInstance);
                    }
                }

                // If InitializeUserDataAsync fails it sets RestartAppPage, and the check below
                // then skips every later step.
                _appLaunchStatus = _userPrefServiceInstance.CheckAppLaunchStatus();

                if (_appLaunchStatus == AppLaunchStatus.Startup)
                {
                    await InitializeUserDataAsync();
                }

                // True only for AfterDashboard; Startup and BeforeLogin both store false.
                Preferences.Set("IsFirstSyncComplete", _appLaunchStatus == AppLaunchStatus.AfterDashboard);

                if (!App.HasLoadStared)
                {
                    App.HasLoadStared = true;
                }

                if (_redirectionPage == Pages.InitializationPage)
                {
                    funcResult = await VerifyConfigDataAsync();

                    if (!funcResult)
                    {
                        _redirectionPage = Pages.ConfigMismatchPage;
                    }
                    else
                    {
                        // Each path may set a destination; the authentication check runs only if
                        // neither did.
                        if (CheckInternetConnection())
                        {
                            await RunAppOnlineAsync();
                        }
                        else
                        {
                            await RunAppOfflineAsync();
                        }

                        //if no redirection then checking the authentication status of the user
                        if (_redirectionPage == Pages.InitializationPage)
                        {
                            await CheckAutenticationStatusAsync();
                        }
                    }
                }
            }
            else
            {
                // Reached when the theme step, key generation or database setup reports false.
                _redirectionPage = Pages.RestartAppPage;
            }

            // Always runs last, whichever branch was taken above.
            PageNavigationDecision();
        }

        /// <summary>
        /// Saves the raw page size so CalculateScreenDimensionsAsync can derive the app's working
        /// area on the next startup run.
        /// </summary>
        protected override async void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            Preferences.Set("ScreenOriginalWidth", width);
            Preferences.Set("ScreenOriginalHeight", height);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Reads the saved language code and records its text direction before loading styles, so
        /// the styles can use the stored direction.
        /// </summary>
        protected async Task SetAppFlowDirectionAsync()
        {
            LanguageModel languageModel = null;

            UserPreferencesModel preferencesModel = new UserPreferencesService().GetPreferencesByKey("UserPrefLanguage");

            if (string.IsNullOrWhiteSpace(preferencesModel.Value))
            {
                Preferences.Set("IsLeftAligned", true);
            }
            else
            {
                languageModel = await new LanguageService().GetLanguagesByLanguageCodeAsync(preferencesModel.Value);

                // Stores the language's own IsLeftAligned flag when a language was found without
                // error; a missing language or an error gives true, so left-to-right is the
                // fallback.
                Preferences.Set("IsLeftAligned", (languageModel is object) && languageModel.ErrorCode == ErrorCodes.NoError ? String.IsNullOrWhiteSpace(Convert.ToString(languageModel.IsLeftAligned)) || languageModel.IsLeftAligned : true);

            }

            // A failure here sets RestartAppPage through ApplyResources.
            await ApplyResources();
        }

        /// <summary>
        /// Caps the usable width at a configured maximum and scales the height to keep the original
        /// aspect ratio, storing the result and offsets in Preferences.
        /// </summary>
        private async Task CalculateScreenDimensionsAsync()
        {
            double screenOriginalSizeWidth = Preferences.Get("ScreenOriginalWidth", 0d);
            double screenOriginalSizeHeight = Preferences.Get("ScreenOriginalHeight", 0d);
            string screenMaxWidthConfigValue = await new SettingsService().GetSettingsValueByKeyAsync("AppScreenMaxWidthKey");

            // The setting is parsed with en-US rules so a decimal point reads the same on every
            // device culture; a blank setting falls back to 475.
            double screenMaxWidth = !string.IsNullOrWhiteSpace(screenMaxWidthConfigValue)
                ? Convert.ToDouble(screenMaxWidthConfigValue, CultureInfo.GetCultureInfo("en-US"))
                : 475d;

            // Example: original 800 x 1200 with max 475 gives height 475*1200/800 = 712.5, width
            // 475, anchor X (800-475)/2 = 162.5 and anchor Y 162.5*800/1200 ≈ 108.3.
            if (screenOriginalSizeWidth > screenMaxWidth)
            {
                Preferences.Set("ScreenHeight", (screenMaxWidth * screenOriginalSizeHeight) / screenOriginalSizeWidth);
                Preferences.Set("ScreenWidth", screenMaxWidth);
                Preferences.Set("ScreenAnchorX", (screenOriginalSizeWidth - screenMaxWidth) / 2);
                Preferences.Set("ScreenAnchorY", ((screenOriginalSizeWidth - screenMaxWidth) / 2) * screenOriginalSizeWidth / screenOriginalSizeHeight);
            }
            else
            {
                // Used when the screen fits, including when no size has been stored yet and both
                // values are 0; the Y anchor then takes the stored top safe-area inset.
                Preferences.Set("ScreenHeight", screenOriginalSizeHeight);
                Preferences.Set("ScreenWidth", screenOriginalSizeWidth);
                Preferences.Set("ScreenAnchorX", 0d);
                Preferences.Set("ScreenAnchorY", Preferences.Get("SafeAreaTopInsetProp", 0d));
            }
        }

        /// <summary>
        /// Only the ServerUrl case and the default case turn the busy indicator off; every other
        /// case leaves it on when the new page is set.
        /// </summary>
        private void PageNavigationDecision()
        {

            switch (_redirectionPage)
            {
                case Pages.LanguageSelectionPage:
                    Application.Current.MainPage = new LanguageSelectionPage(_languages);
                    break;
                case Pages.ServerUrl:
                    App.ShowBusyIndicator = false;
                    Application.Current.MainPage = new ServerUrl("The server could not be reached. Check the values and try again.");
                    break;
                case Pages.ConfigMismatchPage:
                    Application.Current.MainPage = new AppStaticPage(ErrorCodes.MismatchError.ToString(), "Config_Icon.svg", null);
                    break;
                case Pages.RestartAppPage:
                    Application.Current.MainPage = new AppStaticPage("RestartAppGroup", "Restart_Icon.svg", null);
                    break;
                case Pages.UpdateAppPage:
                    Application.Current.MainPage = new AppStaticPage("UpdateAppGroup", "Update_Icon.svg", null);
                    break;
                case Pages.NoNetworkPage:
                    Application.Current.MainPage = new AppStaticPage("NoNetworkGroup", "No_Internet_Icon.svg", null);
                    break;
                case Pages.LoginPage:
                    Application.Current.MainPage = new LoginPage();
                    break;
                case Pages.PasscodeLoginPadPage:
                    Application.Current.MainPage = new BaseKeyPadPage("PasscodeLoginPageKey");
                    break;
                case Pages.MasterPage:
                    Application.Current.MainPage = MasterPage.Instance;
                    break;
                // Any value without a case, including Pages.InitializationPage, keeps this page
                // shown.
                default:
                    App.ShowBusyIndicator = false;
                    break;
            }
        }

        /// <summary>
        /// Chooses between login, passcode entry and going straight to MasterPage, based on the
        /// auth status and how long the app was asleep.
        /// </summary>
        private async Task CheckAutenticationStatusAsync()
        {
            // Starts as true so a fresh launch, with no earlier page or with this page recorded,
            // always asks for the passcode.
            bool isDateExpired = true;

            AuthService funcAuthService = new AuthService();

            UserAuthenticationStatus userAuthStatus = await funcAuthService.CheckUserAuthenticationStatus();

            if (userAuthStatus == UserAuthenticationStatus.Login)
            {
                _redirectionPage = Pages.LoginPage;
            }
            else
            {
                // Runs only when MasterPage.Instance is not null; it is called before the lock
                // decision in both outcomes.
                MasterPage.Instance?.PopPageAfterLock();

                if (!string.IsNullOrWhiteSpace(_lastPageBeforeSleep) && _lastPageBeforeSleep != "InitializationPage")
                {
                    isDateExpired = await new BaseService().IsAppLockReached(App.SleepDateTime);
                }

                // When the lock time has not been reached, the stored sleep time is reset and the
                // user returns to MasterPage without the passcode.
                if (isDateExpired)
                {
                    _redirectionPage = Pages.PasscodeLoginPadPage;
                }
                else
                {
                    App.SleepDateTime = default;
                    _redirectionPage = Pages.MasterPage;
                }
            }
        }

        /// <summary>
        /// Runs only on a Startup launch: clears secure storage first, then writes default data
        /// into the database.
        /// </summary>
        private async Task InitializeUserDataAsync()
        {
            AuthService funcAuthService = new AuthService();
            await funcAuthService.ClearSecureStorage();

            var funcResult = await new DataSyncService().InitializeDefaultsInDbAsync();

            if (funcResult.ErrorCode != ErrorCodes.NoError)
            {
                _redirectionPage = Pages.RestartAppPage;
            }
        }

        /// <summary>
        /// Offline use is allowed only after the dashboard has been reached and offline support is
        /// confirmed; otherwise NoNetworkPage is shown.
        /// </summary>
        private async Task RunAppOfflineAsync()
        {
            bool isSupportedOffline = false;

            if (_appLaunchStatus == AppLaunchStatus.AfterDashboard)
            {
                isSupportedOffline = await CheckOfflineSupportAsync();
            }

            // The update check runs only when offline use is supported, because the OR stops at
            // the first true operand.
            bool funcResult = !isSupportedOffline || await new SettingsService().CheckAppUpdateAsync();

            // Styles are loaded only when the application has no resources yet, so an existing
            // dictionary is kept.
            if (funcResult)
            {
                _redirectionPage = Pages.NoNetworkPage;
            }
            else if (Application.Current.Resources is null || Application.Current.Resources.Count < 1)
            {
                await ApplyResources();
            }
        }

        /// <summary>
        /// Syncs settings when needed, checks for a forced update, applies text direction, styles
        /// and security, then syncs languages and resources.
        /// </summary>
        private async Task RunAppOnlineAsync()
        {
            bool isSyncRequired = false;

            // A sync is needed on Startup, or when not coming from the language page and the
            // stored app version is below 2; a missing version value converts to 0 and so also
            // forces the sync.
            if (_appLaunchStatus == AppLaunchStatus.Startup || (!_isFromLanguagePage && Convert.ToDouble(await new SettingsService().GetSettingsValueByKeyAsync("CurrentAppVersionValueKey"), new CultureInfo("en-US")) < 2d))
            {
                isSyncRequired = true;
                BaseDTO funcResult = await new DataSyncService().InitializeDataSyncForDateTimeAsync(true);

                if (funcResult.ErrorCode == ErrorCodes.NoError)
                {
                    BaseDTO funcSyncResult = await SyncDataAsync(DataSyncFor.Setting, Pages.InitializationPage, ServiceSyncGroups.SyncFromServerGroup, true);

                    // On a first launch, a configuration sync that returns no records is treated
                    // as a failure, because there is nothing local to fall back on. The server
                    // given on ServerUrl is then asked for again, since it could not be reached.
                    if (funcSyncResult.ErrorCode != ErrorCodes.NoError ||
                        (_appLaunchStatus == AppLaunchStatus.Startup && funcSyncResult.RecordCount < 1))
                    {
                        // Startup goes back to ServerUrl for any failure; later launches go to
                        // ConfigMismatchPage on a mismatch and to RestartAppPage otherwise.
                        _redirectionPage = _appLaunchStatus == AppLaunchStatus.Startup ? Pages.ServerUrl :
                            funcSyncResult.ErrorCode == ErrorCodes.MismatchError ? Pages.ConfigMismatchPage : Pages.RestartAppPage;

                        return;
                    }
                }
                else
                {
                    _redirectionPage = Pages.RestartAppPage;
                    return;
                }
            }

            //checking if an app update should be forced
            bool isUpdateNeeded = await new SettingsService().CheckAppUpdateAsync();

            // The forced update check comes before any style or security work, so an outdated app
            // goes straight to UpdateAppPage.
            if (isUpdateNeeded)
            {
                _redirectionPage = Pages.UpdateAppPage;
            }
            else
            {
                // Both run together; an exception from ApplySecurity is rethrown here, and nothing
                // after this await runs.
                await Task.WhenAll(
                    SetAppFlowDirectionAsync(),
                    ApplySecurity()
                    );

                // SetAppFlowDirectionAsync may already have chosen RestartAppPage, in which case
                // the resource sync is skipped.
                if (_redirectionPage == Pages.InitializationPage)
                {
                    await CheckAndSyncResourcesAsync(isSyncRequired);
                }
            }
        }

        /// <summary>
        /// Returns false only when a config mismatch remains after a resync; Startup launches skip
        /// the checks and return true.
        /// </summary>
        private async Task<bool> VerifyConfigDataAsync()
        {
            if (_appLaunchStatus == AppLaunchStatus.AfterDashboard || _appLaunchStatus == AppLaunchStatus.BeforeLogin)
            {
                BaseDTO configData = new BaseDTO();

                SettingsService settingsService = new SettingsService();
                await settingsService.VerifySettingsConfigAsync(configData);

                if (configData.ErrorCode == ErrorCodes.MismatchError)
                {
                    // On a settings mismatch the sync result replaces configData, and that object
                    // is then handed to the resource check below.
                    configData = await SyncDataAsync(DataSyncFor.Setting, Pages.InitializationPage, ServiceSyncGroups.SyncFromServerGroup, true);

                    if (configData.ErrorCode == ErrorCodes.MismatchError || configData.ErrorCode == ErrorCodes.NoSettingsData)
                    {
                        return false;
                    }
                }

                // Resource config is verified even when settings matched, using the same
                // configData object.
                await new ResourceService().VerifyResourcesConfigAsync(configData);

                if (configData.ErrorCode == ErrorCodes.MismatchError)
                {
                    configData = await SyncDataAsync(DataSyncFor.LocalizationResource, Pages.InitializationPage, ServiceSyncGroups.SyncFromServerGroup, true);

                    // NoSettingsData after a resync also counts as unrecoverable and leads to
                    // ConfigMismatchPage in OnAppearing.
                    if (configData.ErrorCode == ErrorCodes.MismatchError || configData.ErrorCode == ErrorCodes.NoSettingsData)
                    {
                        return false;
                    }

                }
            }

            return true;
        }
        /// <summary>
        /// Runs the language check unless coming from the language page, then syncs localization
        /// resources when coming from that page or when RunAppOnlineAsync found a sync was needed.
        /// </summary>
        private async Task CheckAndSyncResourcesAsync(bool isSyncRequired)
        {
            if (!_isFromLanguagePage)
            {
                await CheckAndSyncLanguagesAsync();
            }

            //Checking resources exist or not
            if (_redirectionPage == Pages.InitializationPage && (_isFromLanguagePage || isSyncRequired))
            {
                // A sync that returns no records fails as well: mismatch goes to
                // ConfigMismatchPage, anything else to RestartAppPage.
                BaseDTO funcSyncResult = await SyncDataAsync(DataSyncFor.LocalizationResource, Pages.InitializationPage, ServiceSyncGroups.SyncFromServerGroup, true);

                if (funcSyncResult.ErrorCode != ErrorCodes.NoError ||
                    funcSyncResult.RecordCount < 1)
                {
                    _redirectionPage = funcSyncResult.ErrorCode == ErrorCodes.MismatchError ?
                        Pages.ConfigMismatchPage : Pages.RestartAppPage;
                }
            }
        }

        /// <summary>
        /// Ensures a language is chosen and its resources exist, syncing languages or resources
        /// from the server when either is missing.
        /// </summary>
        private async Task CheckAndSyncLanguagesAsync()
        {
            UserPreferencesModel funcResponsePrefModel = _userPrefServiceInstance.GetPreferencesByKey("UserPrefLanguage");

            // A failed preference read cannot be retried here, so the app must be restarted.
            if (funcResponsePrefModel.ErrorCode != ErrorCodes.NoError)
            {
                _redirectionPage = Pages.RestartAppPage;
            }
            else if (string.IsNullOrWhiteSpace(funcResponsePrefModel.Value))
            {
                // No language chosen yet: the language list is fetched from the server first.
                BaseDTO funcSyncResult = await SyncDataAsync(DataSyncFor.Languages, Pages.InitializationPage, ServiceSyncGroups.SyncFromServerGroup, true);

                if (funcSyncResult.ErrorCode == ErrorCodes.NoError && funcSyncResult.RecordCount > 0)
                {
                    _languages = new LanguageDTO();
                    await new LanguageService().GetSupportedLanguagesAsync(_languages);

                    if (_languages.ErrorCode == ErrorCodes.NoError && _languages.Languages?.Count > 0)
                    {
                        var userPrefConfigData = new UserPreferencesDTO()
                        {
                            Preferences = new System.Collections.Generic.List<UserPreferencesModel>(){
                                                                    new UserPreferencesModel() {Key = "AppLaunchStatus", Value = Convert.ToString((int)AppLaunchStatus.BeforeLogin) }
                                                                }
                        };

                        // With exactly one language it is saved as the user's choice, so selection
                        // is skipped; with several the user picks on LanguageSelectionPage.
                        if (_languages.Languages.Count == 1)
                        {
                            userPrefConfigData.Preferences.Add(new UserPreferencesModel() { Key = "UserPrefLanguage", Value = _languages.Languages[0].LanguageCode });
                        }

                        // Both preferences are saved in one call, and the error code is then read
                        // from the same DTO.
                        new UserPreferencesService().SaveUserPreferences(userPrefConfigData);

                        if (userPrefConfigData.ErrorCode != ErrorCodes.NoError)
                        {
                            _redirectionPage = Pages.RestartAppPage;
                        }
                        else if (_languages.Languages.Count > 1)
                        {
                            _redirectionPage = Pages.LanguageSelectionPage;
                        }
                    }
                    else
                    {
                        _redirectionPage = Pages.RestartAppPage;
                    }
                }
                else
                {
                    // An empty language sync is handled like a failed one.
                    _redirectionPage = funcSyncResult.ErrorCode == ErrorCodes.MismatchError ?
                        Pages.ConfigMismatchPage : Pages.RestartAppPage;
                }
            }
            else if (await new ResourceService().CheckResourcesBasedOnLanguage(funcResponsePrefModel.Value) < 1)
            {
                // A language is chosen but has no resources stored, so localization resources are
                // synced.
                BaseDTO funcSyncResult = await SyncDataAsync(DataSyncFor.LocalizationResource, Pages.InitializationPage, ServiceSyncGroups.SyncFromServerGroup, true);

                if (funcSyncResult.ErrorCode != ErrorCodes.NoError ||
                    funcSyncResult.RecordCount < 1)
                {
                    _redirectionPage = funcSyncResult.ErrorCode == ErrorCodes.MismatchError ?
                        Pages.ConfigMismatchPage : Pages.RestartAppPage;
                }
            }
        }

        /// <summary>
        /// Applies device security settings read from stored config: jailbreak detection on
        /// Startup, screen sharing, tapjacking on Android, clipboard and certificate pinning flags.
        /// </summary>
        private async Task ApplySecurity()
        {
            SettingsService settingsService = new SettingsService();

            if (_appLaunchStatus == AppLaunchStatus.Startup)
            {
                string funcResult = await settingsService.GetSettingsValueByKeyAsync("IsJailBreakingEnabled");
                // Convert.ToBoolean treats a null setting as false and throws FormatException for
                // text other than true or false.
                DependencyService.Get<IJailBreaking>().CheckIsJailBreaking(Convert.ToBoolean(funcResult));
                
                if (App.IsJailBroken)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlertMessageAsync("Device is JailBroken", true);
                    });
                    // Ends the task faulted so the awaiting Task.WhenAll in RunAppOnlineAsync
                    // rethrows it; the alert is queued on the main thread just before.
                    throw new Exception();
                }
            }
            //ScreenShot control
            IAppPackage packageName = DependencyService.Get<IAppPackage>();
            // These lambdas are queued, not awaited, so ApplySecurity can finish before screen
            // sharing and tapjacking are applied.
            Device.BeginInvokeOnMainThread(async () =>
            {
                string funcResult = await settingsService.GetSettingsValueByKeyAsync("IsScreenSharingEnabled");
                packageName.ControlScreenSharing(Convert.ToBoolean(funcResult));
            });

            if (Device.RuntimePlatform == Device.Android)
            {
                //GESTURES control
                ITabJacking tabJacking = DependencyService.Get<ITabJacking>();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    string funcResult = await settingsService.GetSettingsValueByKeyAsync("DisableTapJackingKey");
                    tabJacking.DisableTapJacking(Convert.ToBoolean(funcResult));
                });
            }

            // The last two flags go into Preferences, where other code can read them as booleans.
            string funcClipBoardResult = await settingsService.GetSettingsValueByKeyAsync("AllowReadCopyClipboard");
            Preferences.Set("AllowReadCopyClipboard", Convert.ToBoolean(funcClipBoardResult));

            string funcCertificateResult = await settingsService.GetSettingsValueByKeyAsync("BlockPiningKey");
            Preferences.Set("CertificatePiningEnableKey", Convert.ToBoolean(funcCertificateResult));
        }

        /// <summary>
        /// Recomputes screen dimensions, then replaces the application's resource dictionary with
        /// the loaded styles.
        /// </summary>
        private async Task ApplyResources()
        {
            // ConfigureAwait(true) resumes on the captured context, which the assignment to
            // Application.Current.Resources below then runs on.
            await CalculateScreenDimensionsAsync().ConfigureAwait(true);

            ResourceDictionary resourceDictionaryObj = await new AppStyles().LoadAppControlStyles();
            // A null or empty dictionary leaves the current resources unchanged and sends the user
            // to RestartAppPage.
            if (resourceDictionaryObj?.Count > 0)
            {
                Application.Current.Resources = resourceDictionaryObj;
            }
            else
            {
                _redirectionPage = Pages.RestartAppPage;
            }
        }
        #endregion
    }
}
