/*
 * Provides a shared base page that loads localized resources and settings into per-page holders
 * and looks values up by key. It drives menu-key navigation through MasterPage.Instance, its
 * NavigationStack and its IsNavigating flag, and builds target pages by reflection. Data sync runs
 * in an awaited pass and a background pass, sharing a static counter and a static cancellation
 * source, and each result goes to ExecuteTaskResultAsync, which may force a new main page. Form
 * validation flattens the page's view tree into _pageControls and validates known control types.
 * GetResourceGroupsAsync or GetSettingGroupsAsync must run before the key lookups, which otherwise
 * return an empty string.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using TalmeDor.UK.Behaviors;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Page = Xamarin.Forms.Page;
using ScrollView = Xamarin.Forms.ScrollView;
using Preferences = Xamarin.Essentials.Preferences;

namespace TalmeDor.UK
{
    /// <summary>
    /// The static fields below are shared by every page built on this class, so sync counters, the
    /// background-sync flag and the cancellation source outlive any single page.
    /// </summary>
    public class BaseContentPage : ContentPage
    {
        #region Declaration
        /// <summary>
        /// Used as the prefix of error locations passed to LogErrors, giving for example
        /// "BaseContentPage.StartSyncingDataAsync()".
        /// </summary>
        private const string _FILE_NAME = nameof(BaseContentPage);
        /// <summary>
        /// Replaced with a new instance by each GetResourceGroupsAsync call, so only the groups
        /// named in the latest load can be looked up; before any load, GetResourceValueByKey
        /// returns an empty string.
        /// </summary>
        public ResourceDTO _resourceData;
        /// <summary>
        /// Filled by GetSettingGroupsAsync and read by GetSettingsValueByKey, CreatePhoneEntry and
        /// CalculateStepLabelValue; each load replaces the whole object.
        /// </summary>
        public SettingsDTO _settingsData;
        /// <summary>
        /// Together with a dashboard being the current page, this flag decides whether
        /// UpdateSyncProperty asks the dashboard to show sync progress; this class only reads it.
        /// </summary>
        protected static bool _showBackgroundSync;
        /// <summary>
        /// A flat list of the views found by GetChildren; IsFormValid clears and refills it, then
        /// RunValidation reads it.
        /// </summary>
        public List<View> _pageControls = new List<View>();
        /// <summary>
        /// Moved up by one when a background (non-awaited) sync starts and down by one when it
        /// ends, using Interlocked, so it holds the number of background syncs in progress. For
        /// example, two starts and one finish leave 1.
        /// </summary>
        public static int _backgroundSyncCount;
        /// <summary>
        /// StartSyncingDataAsync uses this source's Token whenever no cancellation is passed, so it
        /// must be assigned before such a sync runs. ExecuteTaskResultAsync cancels it on
        /// configuration-mismatch and token errors, which reaches every sync holding that token.
        /// </summary>
        public static CancellationTokenSource _cancellationTokenSourceInstance { get; set; }
        #endregion

        #region Class Constructor
        /// <summary>
        /// Passing hasNavigation false hides the bar of an enclosing NavigationPage for this page
        /// only. backgroundImage is assigned as given, so null leaves no image.
        /// </summary>
        public BaseContentPage(bool hasNavigation = true, string backgroundImage = null)
        {
            if (!hasNavigation)
                NavigationPage.SetHasNavigationBar(this, false);
            BackgroundImage = backgroundImage;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// The base call runs first, and the insets are then re-read each time the page appears, so
        /// the stored values follow the current page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SafeAreaInsets();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Calculate and save new iOS page safearea top/bottom values
        /// </summary>
        public void SafeAreaInsets()
        {
            // Only iOS reports safe-area insets here. A value is saved only when it is positive,
            // so a zero reading leaves any earlier stored inset in place; CreateFooterButton reads
            // the bottom value later.
            if (Device.RuntimePlatform == Device.iOS)
            {
                var thickness = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(this.On<iOS>());
                if (thickness.Top > 0)
                    Preferences.Set("SafeAreaTopInsetProp", thickness.Top);
                if (thickness.Bottom > 0)
                    Preferences.Set("SafeAreaBottomInsetProp", thickness.Bottom);

                // On iOS the page background is cleared on every call, so content underneath shows
                // through.
                this.BackgroundColor = Color.Transparent;
            }
        }

        /// <summary>
        /// Function to create entry field for phone
        /// </summary>
        /// <param name="isEnabled"></param>
        /// <param name="isVisible"></param>
        /// <param name="text"></param>
        /// <param name="language"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public CYVIVANEntry CreatePhoneEntry(bool isEnabled, bool isVisible, string text, string language, int maxLength = 0)
        {
            // The mask is the settings value stored under the language key. With no settings
            // loaded the mask is an empty string, and with settings loaded but no matching key it
            // is null.
            PhoneNumberValidationBehavior phoneNumberValidator = new PhoneNumberValidationBehavior
            {
                Mask = GetSettingsValueByKey(language)
            };

            // The entry takes its look from the application resource "primaryEntryFieldStyle" and
            // always uses the numeric keyboard.
            CYVIVANEntry entry = new CYVIVANEntry()
            {
                Style = (Style)Application.Current.Resources["primaryEntryFieldStyle"],
                IsEnabled = isEnabled,
                Keyboard = Keyboard.Numeric
            };
            // A maxLength of zero or less leaves the control's own default length limit unchanged.
            if (maxLength > 0)
                entry.MaxLength = maxLength;
            // The behavior is attached before Text is assigned, so the initial text is set on an
            // entry that already carries the mask behavior.
            entry.Behaviors.Add(phoneNumberValidator);
            entry.Text = text;
            return entry;
        }

        public void ApplyFormattedtext(CYVIVANNullableDatePicker date, string format, CultureInfo culture)
        {
            // With no date chosen, FormattedText is left as it was rather than cleared.
            if (date.NullableDate.HasValue)
            {
                date.FormattedText = GenericMethods.ApplyFormatInDateTimeString(date.NullableDate.Value, format, culture);
            }
        }

        /// <summary>
        /// Function to create footer button
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        public CYVIVANButton CreateFooterButton(string styleName)
        {
            // The footer height follows the stored bottom inset: when it is positive, the height
            // is 10% of the stored ScreenHeight, so a screen height of 812 gives 81.2; otherwise
            // it is a fixed 60. If ScreenHeight was never stored, Preferences returns 0 and the
            // height is 0.
            double footerButtonHeight;
            if (Preferences.Get("SafeAreaBottomInsetProp", 0D) > 0)
                footerButtonHeight = Preferences.Get("ScreenHeight", 0D) * 0.1;
            else
                footerButtonHeight = 60;

            // The width is half the stored ScreenWidth, for example 375 gives 187.5, so two footer
            // buttons fill the row side by side.
            CYVIVANButton saveButton = new CYVIVANButton()
            {
                Style = (Style)Application.Current.Resources[styleName],
                CornerRadius = 0,
                HeightRequest = footerButtonHeight,
                WidthRequest = (Preferences.Get("ScreenWidth", 0D) / 2),
                VerticalOptions = LayoutOptions.Fill
            };
            // Only the "secondaryButtonStyle" case overrides the styled background, using the
            // SecondaryTextColor resource.
            if (styleName == "secondaryButtonStyle")
            {
                saveButton.BackgroundColor = (Color)Application.Current.Resources["SecondaryTextColor"];
            }

            return saveButton;
        }

        /// <summary>
        /// Function to get settings value from settings value by Key
        /// </summary>
        /// <param name="settingKey"></param>
        /// <returns></returns>
        public string GetSettingsValueByKey(string settingKey)
        {
            // Returns an empty string when no settings are loaded, but null when settings are
            // loaded and the key is missing or its value is null. A value that is found is
            // trimmed.
            if (_settingsData != null && _settingsData.Settings != null && _settingsData.Settings.Count > 0)
            {
                return _settingsData.Settings.FirstOrDefault(x => x.SettingsKey == settingKey)?.SettingsValue?.ToString()?.Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// Function to create date time format string
        /// </summary>
        /// <param name="settingKey"></param>
        /// <returns></returns>
        public string GetDateTimeFormat(string settingKey)
        {
            // The DateTimeFormatKey resource is used as a composite format with the date format as
            // {0} and the time format as {1}. For example, a resource "{0} {1}" with "dd/MM/yyyy"
            // and "HH:mm" gives "dd/MM/yyyy HH:mm".
            return string.Format(GetResourceValueByKey("DateTimeFormatKey"), GetDateFormat(settingKey), GetTimeFormat());
        }

        /// <summary>
        /// Function to get Date format
        /// </summary>
        /// <param name="settingKey"></param>
        /// <returns></returns>
        public string GetDateFormat(string settingKey)
        {
            // This is a two-step lookup: the setting's value is itself a resource key, and that
            // resource holds the date format. Both settings and resources must already be loaded.
            return this.GetResourceValueByKey(GetSettingsValueByKey(settingKey));
        }

        /// <summary>
        /// Function to get Time format
        /// </summary>
        /// <returns></returns>
        public string GetTimeFormat()
        {
            // Only a resource that parses as true selects the 12-hour format; a missing or
            // unparsable value falls back to the 24-hour format.
            if (bool.TryParse(GetResourceValueByKey("Is12HourFormatKey"), out var is12Hour) && is12Hour)
                return GetResourceValueByKey("12HrTimeFormatKey");
            else
                return GetResourceValueByKey("24HrTimeFormatKey");
        }

        /// <summary>
        /// Function to get Resource values by resource group
        /// </summary>
        /// <param name="groups"></param>
        /// <returns></returns>
        public async Task GetResourceGroupsAsync(params string[] groups)
        {
            // A fresh DTO is created before loading, so resources from any earlier group load on
            // this page are dropped.
            _resourceData = new ResourceDTO();
            await new ResourceService().GetResourcesByGroupsAsync(_resourceData, true, groups);
        }

        /// <summary>
        /// Function to get value from resource data
        /// </summary>
        /// <param name="resourceKey"></param>
        /// <returns></returns>
        public string GetResourceValueByKey(string resourceKey)
        {
            // Behaves like GetSettingsValueByKey: empty string when nothing is loaded, null for a
            // missing key or null value, and a trimmed string otherwise.
            if (_resourceData != null && _resourceData.Resources != null && _resourceData.Resources.Count > 0)
            {
                return _resourceData.Resources.FirstOrDefault(x => x.ResourceKey == resourceKey)?.ResourceValue?.ToString()?.Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// Function to get resource value by key
        /// </summary>
        /// <param name="resourceKey"></param>
        /// <returns></returns>
        public async Task<string> GetResourceValueByKeyAsync(string resourceKey)
        {
            // Goes to ResourceService for each call and neither reads nor changes _resourceData.
            return await new ResourceService().GetResourceValueByKeyAsync(resourceKey);
        }

        /// <summary>
        /// Function to get settings values by settings groups
        /// </summary>
        /// <param name="groups"></param>
        /// <returns></returns>
        public async Task GetSettingGroupsAsync(params string[] groups)
        {
            // As with resources, each call starts from a new DTO, so settings from earlier groups
            // are no longer available afterwards.
            _settingsData = new SettingsDTO();
            await new SettingsService().GetSettingsByGroupsAsync(_settingsData, groups);
        }

        /// <summary>
        /// Function to get error description from resource data
        /// </summary>
        /// <param name="errorCodeResourceKey"></param>
        /// <returns></returns>
        protected string GetErrorDescription(string errorCodeResourceKey)
        {
            string message = GetResourceValueByKey(errorCodeResourceKey);

            // Null, empty and whitespace-only resource values all give the fixed English fallback
            // text.
            if (string.IsNullOrWhiteSpace(message))
                message = "Error While Retrieving Records";

            return message;
        }

        /// <summary>
        /// Function to Get SVG Image size
        /// </summary>
        /// <param name="svgSize"></param>
        /// <param name="isHeight"></param>
        /// <returns></returns>
        internal double GetSvgSize(SVGImageSize svgSize, bool isHeight)
        {
            // The key is the enum name plus "Height" or "Width", so IconSize with isHeight true
            // gives "IconSizeHeight".
            var svgSizeKey = svgSize.ToString() + (isHeight ? "Height" : "Width");
            // A size missing from the application resources falls back to 100.
            if (!Application.Current.Resources.ContainsKey(svgSizeKey))
                return 100;
            // The value is parsed with the en-US culture, so a stored "24.5" reads as 24.5
            // whatever the device culture is.
            return Convert.ToDouble(Application.Current.Resources[svgSizeKey].ToString(), CultureInfo.GetCultureInfo("en-US"));
        }

        /// <summary>
        /// Function to create placeholder with icon for an entry field
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="iconSource"></param>
        /// <param name="validationImage"></param>
        /// <param name="validationImage2"></param>
        /// <returns></returns>
        protected StackLayout CreateEntryWithIconPlaceholder(CYVIVANEntry entry, string iconSource = null, Image validationImage = null, Image validationImage2 = null)
        {
            // The icon view is always built but is added only when iconSource is not null.
            ContentView iconView = new ContentView
            {
                Padding = new Thickness(10, 0, 0, 0),
                Content = new CYVIVANSvgImageView(iconSource, SVGImageSize.IconSize, SVGImageSize.IconSize)
            };
            // The background colour resource is turned into text and parsed as hex, so the stored
            // value must be a hex colour string.
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                Spacing = 12
            };
            // Children run left to right: icon if any, then the entry, then up to two validation
            // images in the order given.
            if (iconSource != null)
            {
                stackLayout.Children.Add(iconView);
                stackLayout.Children.Add(entry);
            }
            else
            {
                stackLayout.Children.Add(entry);
            }
            if (validationImage != null)
            {
                stackLayout.Children.Add(validationImage);
            }
            if (validationImage2 != null)
            {
                stackLayout.Children.Add(validationImage2);
            }
            return stackLayout;
        }


        protected Grid CreateEntryWithIconPlaceholderNew(CYVIVANAdvanceEntry entry, Image validationImage = null, Image validationImage2 = null)
        {
            // The grid has one star row and one star column, so every child shares cell 0,0 and
            // each one added later is drawn over the earlier ones.
            var grid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },
            };
            grid.Children.Add(entry, 0, 0);

            if (validationImage != null)
            {
                grid.Children.Add(validationImage, 0, 0);
            }
            if (validationImage2 != null)
            {
                grid.Children.Add(validationImage2, 0, 0);
            }
            return grid;
        }

        /// <summary>
        /// Function to push page by Menu key from Another Child page
        /// </summary>
        /// <param name="menuKey"></param>
        /// <returns></returns>
        public async Task PushPageByMenuKeyAsync(string menuKey, string paramValue = null, bool isNotificationFlow = false)
        {
            // The IsNavigating flag makes a call that arrives while another navigation is running
            // return at once without doing anything.
            if (!MasterPage.Instance.IsNavigating)
            {
                MasterPage.Instance.IsNavigating = true;
                App.ShowBusyIndicator = true;
                string parentPageKey = string.Empty;
                // In the notification flow a key of the form "A|B" gives parentPageKey "A" and
                // menuKey "B"; any parts after the second are ignored.
                if (isNotificationFlow)
                {
                    if (menuKey.Contains('|'))
                    {
                        string[] keys = menuKey.Split('|');
                        parentPageKey = keys[0];
                        menuKey = keys[1];
                    }
                    else
                        parentPageKey = "M1"; //Hitting Dashboard page menu key for hamburger to work properly for notification flows
                    // Notification parameters arrive '|'-separated and are rebuilt into the page
                    // parameter form by GenerateParamAsync.
                    if (!string.IsNullOrWhiteSpace(paramValue))
                        paramValue = await new GenericMethods().GenerateParamAsync(paramValue?.Split('|'));
                }
                var menuData = new MenuUIDTO();
                // The header lookup fills menuData, and its ErrorCode and ContentData decide the
                // branch below.
                await new MenuService().GetPageHeaderByMenuKeyAsync(menuData, menuKey);
                if (menuData.ErrorCode == ErrorCodes.NoError && menuData.ContentData != null)
                {
                    // The target is compared case-insensitively with "parent" and "action"; the
                    // "http" check is case-sensitive.
                    if (menuData.ContentData.Target.ToLower().Equals("parent"))
                    {
                        await PopPageAsync();
                    }
                    else if (menuData.ContentData.Target.ToLower().Equals("action"))
                    {
                        // The flag is cleared before the action is invoked, so the action handler
                        // can start its own navigation.
                        MasterPage.Instance.IsNavigating = false;
                        MasterPage.Instance.InvokeActionClicked();
                    }
                    else if (menuData.ContentData.Target.StartsWith("http"))
                    {
                        // An external link leaves the current page shown, so it is not stacked:
                        // going back must not open the link again.
                        await PushPageAsync(menuData, paramValue);
                    }
                    else
                    {
                        // The parent entry is pushed below the child, so a later PopPageAsync from
                        // the child rebuilds the parent page. Outside the notification flow
                        // parentPageKey is empty and only the child is pushed.
                        if (!string.IsNullOrWhiteSpace(parentPageKey))
                            MasterPage.Instance.NavigationStack.Push(new NavigationModel { MenuKey = parentPageKey });
                        MasterPage.Instance.NavigationStack.Push(new NavigationModel() { MenuKey = menuKey, PageParams = paramValue });
                        await PushPageAsync(menuData, paramValue);
                    }
                }
                else
                {
                    App.ShowBusyIndicator = false;
                    // Passing false reloads the CommonGroup resources before the alert, which
                    // replaces this page's _resourceData.
                    await DisplayMessageAsync("AlertPageTargetNotImplementedKey", false);
                }
                MasterPage.Instance.IsNavigating = false;
            }
        }

        /// <summary>
        /// Function to clean up from last page to change to new page
        /// </summary>
        public async Task PopPageAsync()
        {
            // With at least two entries the current one is popped and the new top is rebuilt
            // through the string overload of PushPageAsync, which leaves the stack unchanged, so
            // that entry stays on top. With one or no entries nothing navigates and the busy
            // indicator is cleared.
            if (MasterPage.Instance.NavigationStack.Count > 1)
            {
                MasterPage.Instance.NavigationStack.Pop();
                var previousPage = MasterPage.Instance.NavigationStack.Peek();
                await PushPageAsync(previousPage.MenuKey, previousPage.PageParams);
            }
            else
            {
                App.ShowBusyIndicator = false;
            }
        }

        /// <summary>
        /// Function to push page by menu key
        /// </summary>
        /// <param name="menuKey"></param>
        /// <returns></returns>
        public async Task PushPageAsync(string menuKey, string paramValue = null)
        {
            var menuUIData = new MenuUIDTO();
            // Resolves the menu key to header data and hands it to the MenuUIDTO overload; on
            // failure it shows the service's ErrorDescription under a fixed title.
            await new MenuService().GetPageHeaderByMenuKeyAsync(menuUIData, menuKey);
            if (menuUIData.ErrorCode == ErrorCodes.NoError && menuUIData.ContentData != null)
                await PushPageAsync(menuUIData, paramValue);
            else
                await DisplayAlert("TalmeDor", menuUIData.ErrorDescription, "OK");
        }

        /// <summary>
        /// Function to open page by page data
        /// </summary>
        /// <param name="menuData"></param>
        /// <returns></returns>
        protected async Task PushPageAsync(MenuUIDTO menuData, string paramValue = null)
        {
            // A header result with an error code leaves this method without navigating or showing
            // anything.
            if (menuData.ErrorCode == ErrorCodes.NoError)
            {
                if (menuData.ContentData == null || string.IsNullOrWhiteSpace(menuData.ContentData.Target))
                {
                    App.ShowBusyIndicator = false;
                    await DisplayMessageAsync("AlertPageTargetNotImplementedKey", false, false);
                    return;
                }
                // Web targets are opened outside the app, and the navigation stack and master-page
                // flag stay as they were.
                if (menuData.ContentData.Target.StartsWith("http"))
                {
                    App.ShowBusyIndicator = false;
                    Device.OpenUri(new Uri(menuData.ContentData.Target));
                    return;
                }

                // The master-page flag is set from the target before either branch runs, so the
                // shell knows the kind of page being opened.
                MasterPage.Instance.IsMasterPage = menuData.ContentData.IsMaster;

                if (menuData.ContentData.IsMaster) //Redirect to master page
                {
                    // A master target resets the shell: the content page is popped, the stack is
                    // emptied, and the new page becomes the application's main page.
                    MasterPage.Instance.PopContentPage();
                    App.ShowBusyIndicator = false;
                    MasterPage.Instance.NavigationStack.Clear(); //Clearing last page stack not required in new page
                    Application.Current.MainPage = await GetPageInstanceAsync(menuData.ContentData.Target, paramValue);
                }
                else //Redirect to other types of page
                {
                    // The header menus are set before the page instance is created and pushed.
                    await MasterPage.Instance.SetHeaderMenus(menuData);

                    // When no params are given, observation pages get params built from the
                    // current observation type. AddObservationPage also gets "0".
                    if (string.IsNullOrWhiteSpace(paramValue) && MasterPage.Instance.CurrentObservationType != ObservationType.NotSupported)
                    {
                        // Targets are matched against the Pages enum names, so only
                        // AddObservationPage and DynamicPage receive generated parameters.
                        if (menuData.ContentData.Target == Pages.AddObservationPage.ToString())
                        {
                            paramValue = await new GenericMethods().GenerateParamAsync(MasterPage.Instance.CurrentObservationType.ToString(), "0");
                        }
                        else if (menuData.ContentData.Target == Pages.DynamicPage.ToString())
                        {
                            paramValue = await new GenericMethods().GenerateParamAsync(MasterPage.Instance.CurrentObservationType.ToString());
                        }
                    }
                    // Records the target's SettingKey as the last page before the app sleeps, just
                    // before the push.
                    App.LastPageBeforeSleep = menuData.ContentData.SettingKey;
                    MasterPage.Instance.PushPage(await GetPageInstanceAsync(menuData.ContentData.Target, paramValue));
                }
            }
        }

        /// <summary>
        /// Function to get page instance
        /// </summary>
        /// <param name="targetString"></param>
        /// <returns></returns>
        protected Task<Page> GetPageInstanceAsync(string targetString, string paramValue = null)
        {
            // The page is created inside Task.Run, so its constructor runs on a thread-pool thread
            // rather than the caller's thread.
            return Task.Run(() =>
            {
                // When paramValue is empty, only the part before the first '#' is used. For
                // example, "ProfilePage#x" gives resultArray ["ProfilePage"] and the parameterless
                // constructor. When paramValue is given, it is appended to the whole target and
                // the combined text is split on '>'.
                var targetArray = targetString.Split('#');
                string[] resultArray = !string.IsNullOrWhiteSpace(paramValue) ? (targetString + paramValue).Split('>') : targetArray[0].Split('>');
                // Parameters are built only when the split yields more than one part; GetParamList
                // receives the whole array, including the type name at index 0.
                object[] paramsArray = resultArray.Length > 1 ? new GenericMethods().GetParamList(resultArray) : null;

                // The type is looked up first in the namespace of MasterPage, and then, if client
                // namespace and assembly names are set, as an assembly-qualified name in the
                // client assembly. If neither lookup finds it, Activator receives null and the
                // returned task faults.
                Type pageObjectType = Type.GetType(typeof(MasterPage).Namespace + "." + resultArray[0]);
                if (pageObjectType == null && !string.IsNullOrWhiteSpace(ClientIntializer.ClientNamespace) && !string.IsNullOrWhiteSpace(ClientIntializer.ClientAssemblyName))
                {
                    pageObjectType = Type.GetType(ClientIntializer.ClientNamespace + "." + resultArray[0] + "," + ClientIntializer.ClientAssemblyName);
                }

                //Create object of page using Type value
                return paramsArray == null || paramsArray.Length == 0 ? (Page)Activator.CreateInstance(pageObjectType)
                                                                : (Page)Activator.CreateInstance(pageObjectType, paramsArray);
            });
        }

        public async Task<BaseDTO> SyncDataAsync(DataSyncFor syncDataFor, Pages syncFrom, ServiceSyncGroups syncGroup, bool isSyncAwaited, CancellationTokenSource cancellation = null)
        {
            var result = new BaseDTO();
            // Without a connection the service is never called and the result carries
            // NoInternetConnection.
            if (CheckInternetConnection())
            {
                result = await StartSyncingDataAsync(syncFrom, syncGroup, syncDataFor, isSyncAwaited, cancellation: cancellation);
            }
            else
            {
                result.ErrorCode = ErrorCodes.NoInternetConnection;
            }
            return result;
        }

        public async Task<BaseDTO> SyncDataAsync(Pages syncFrom, bool isFirstTime, params ServiceSyncGroups[] syncGroup)
        {
            var syncConfigurationData = new SyncConfigurationDTO();
            if (CheckInternetConnection())
            {
                // ConfigureAwait(false) means the rest of this method, including the awaited pass,
                // may continue on a thread-pool thread; UI changes from results go through
                // ForceNavigateToPage or BeginInvokeOnMainThread for this reason.
                await new SettingsService().GetSyncConfigurationsAsync(syncConfigurationData, syncFrom, isFirstTime, syncGroup).ConfigureAwait(false);
                if (syncConfigurationData.Configurations?.Count > 0)
                {
                    // Pass 1 runs the entries that the caller waits for; it sets ErrorCode on
                    // syncConfigurationData to the first failing code, or NoError.
                    await StartParallelCallsBasedOnSettingsAsync(syncConfigurationData, syncFrom, isFirstTime, 1);

                    // On the keypad page a failed awaited pass returns at once, and the background
                    // pass is never started.
                    if (syncFrom == Pages.BaseKeyPadPage && syncConfigurationData.ErrorCode != ErrorCodes.NoError)
                    {
                        return syncConfigurationData;
                    }

                    // The background pass is started and not awaited, so this method returns while
                    // it still runs. It writes ErrorCode on the same syncConfigurationData object
                    // that the caller has already received.
                    _ = Task.Run(async () =>
                      {
                          await StartParallelCallsBasedOnSettingsAsync(syncConfigurationData, syncFrom, isFirstTime, 2);
                      });
                }
            }
            else
            {
                syncConfigurationData.ErrorCode = ErrorCodes.NoInternetConnection;
            }
            return syncConfigurationData;
        }

        private async Task StartParallelCallsBasedOnSettingsAsync(SyncConfigurationDTO syncConfigurationData, Pages syncFrom, bool isFirstTime, int shouldAwaitCall)
        {
            DataSyncService syncServiceInstance = new DataSyncService();
            // Each configuration passes through ShouldSyncAwaited; only entries whose result
            // equals shouldAwaitCall run in this pass. A result of 0 means the entry is skipped in
            // both passes. For example, a FirstAndRestTime/FirstAsyncRestSync entry gives 2 on first
            // login and 1 afterwards.
            BaseDTO[] tasksResults = await Task.WhenAll(syncConfigurationData.Configurations?.Where(configuration => ShouldSyncAwaited(isFirstTime, configuration) == shouldAwaitCall)
                                                                                            .OrderByDescending(configuration => configuration.GroupName)
                                                                                            .ThenByDescending(configuration => configuration.Sequence)
                                                                                            .Select(configuration => StartSyncingDataAsync(syncFrom, configuration.GroupName, configuration.TableName, cancellation: null,
                                                                                            syncServiceInstance: syncServiceInstance, isSyncAwaited: shouldAwaitCall == 1)));
#pragma warning disable CA1062 //Null argument being passed by design
            // After the background pass, the dashboard is refreshed once, provided the shared
            // token is not cancelled, at least one sync brought records without error, and the
            // dashboard is the current page.
            if (shouldAwaitCall > 1)
            {
                if (shouldAwaitCall > 1 && !BaseContentPage._cancellationTokenSourceInstance.IsCancellationRequested && tasksResults != null)
                {
                    if (tasksResults.Any(x => x.ErrorCode == ErrorCodes.NoError && x.RecordCount > 0 && x.RecordCount > 0) && IsCurrentPageIsDashboardPage())
                    {
                        await (MasterPage.Instance.CurrentPage as DashboardPage).RefreshView(syncFrom);
                    }
                }
            }
#pragma warning restore CA1062
            // Reports the first non-NoError code in the sorted task order; when all succeed, the
            // result is NoError.
            syncConfigurationData.ErrorCode = tasksResults?.FirstOrDefault(x => x.ErrorCode != ErrorCodes.NoError)?.ErrorCode ?? ErrorCodes.NoError;
        }

        /// <summary>
        /// Every sync is counted in and out through UpdateSyncProperty around the service call.
        /// When no source is passed, the static source's Token is used.
        /// </summary>
        private async Task<BaseDTO> StartSyncingDataAsync(Pages syncFrom, ServiceSyncGroups syncGroup, DataSyncFor syncFor, bool isSyncAwaited, DataSyncService syncServiceInstance = null, CancellationTokenSource cancellation = null)
        {
            var result = new BaseDTO();
            try
            {
                UpdateSyncProperty(isSyncAwaited, true, result);
                // Callers running many syncs at once share one DataSyncService instance; a single
                // call creates its own.
                if (syncServiceInstance == null)
                    syncServiceInstance = new DataSyncService();
                await syncServiceInstance.SyncDataAsync(result, syncGroup, syncFor, App.HttpClientInstance, cancellation == null ? BaseContentPage._cancellationTokenSourceInstance.Token : cancellation.Token);
            }
            catch (Exception exception)
            {
                LogErrors($"{_FILE_NAME}.{nameof(StartSyncingDataAsync)}()", exception);
                // Any exception becomes a logged Error result instead of reaching the caller, so
                // the caller always gets a BaseDTO.
                result.ErrorCode = ErrorCodes.Error;
            }
            finally
            {
                UpdateSyncProperty(isSyncAwaited, false, result);
                // This runs in finally, so the outcome handling (update, consent, expired session,
                // bad settings) also sees Error results from exceptions.
                await ExecuteTaskResultAsync(result, syncFrom, syncFor, syncGroup);
            }
            return result;
        }

        /// <summary>
        /// Runs on the UI thread because sync results can arrive on background threads. Errors
        /// while popping and clearing the shell are swallowed so the main page is replaced either
        /// way.
        /// </summary>
        private void ForceNavigateToPage(Page pageToNavigateTo)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (MasterPage.Instance != null)
                    {
                        MasterPage.Instance.PopPageAfterLock();
                        MasterPage.Instance.NavigationStack.Clear();
                    }
                }
                catch
                {
                }
                // Replacing MainPage is the step that carries the user to the new page; the shell
                // cleanup above only resets its state.
                Application.Current.MainPage = pageToNavigateTo;
            });
        }

        private void UpdateSyncProperty(bool isSyncAwaited, bool isStart, BaseDTO result)
        {
            // Awaited syncs leave the counter and the progress display alone; only background
            // syncs change them.
            if (!isSyncAwaited)
            {
                int startTask = isStart ? 1 : -1;
                // Interlocked keeps the count correct when parallel syncs start and finish on
                // different threads at the same moment.
                Interlocked.Add(ref _backgroundSyncCount, startTask);
                if (IsCurrentPageIsDashboardPage() && _showBackgroundSync)
                {
                    (MasterPage.Instance.CurrentPage as DashboardPage).ShowSyncProgress();
                }
            }
        }

        private bool IsCurrentPageIsDashboardPage()
        {
            try
            {
                // The stored shell, not Instance: this runs on sync threads too, and creating the shell
                // there races the UI thread's and leaves two of them.
                return App.MasterPageInstance?.CurrentPage != null && App.MasterPageInstance?.CurrentPage is DashboardPage;
            }
            catch
            {
                // Any exception while reading the shell counts as "not on the dashboard".
                return false;
            }
        }

        public async Task ExecuteTaskResultAsync(BaseDTO result, Pages syncFrom, DataSyncFor syncFor, ServiceSyncGroups syncGroup)
        {
            // CreatedBy is overwritten with the name of the page that started the sync, whatever
            // the outcome.
            result.CreatedBy = syncFrom.ToString();
            // The switch runs only for successful syncs that returned records; a successful sync
            // with no records falls to the else branch and matches none of its codes.
            if (result.ErrorCode == ErrorCodes.NoError && result.RecordCount > 0 && result.RecordCount > 0)
            {
                switch (syncFor)
                {
                    case DataSyncFor.Setting:
                        // After a login-time settings sync, a required app update takes priority
                        // over any colour change and replaces the app with the update page.
                        if (syncFrom == Pages.LoginPage && await new SettingsService().CheckAppUpdateAsync())
                        {
                            ForceNavigateToPage(new AppStaticPage("UpdateAppGroup", "Update_Icon.svg"));
                        }
                        else if (syncGroup == ServiceSyncGroups.SettingsGroup && Preferences.Get("IsColorSettingChanged", false))
                        {
                            // Styles are reloaded on the UI thread and the whole resource
                            // dictionary is swapped. The change flag is cleared only when a
                            // non-empty dictionary is loaded, so a failed load is tried again on
                            // the next settings sync.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                var appColorResourceDictionary = await new AppStyles().LoadAppControlStyles();
                                if (appColorResourceDictionary?.Count > 0)
                                {
                                    Preferences.Set("IsColorSettingChanged", false);
                                    Application.Current.Resources = null;
                                    Application.Current.Resources = appColorResourceDictionary;
                                }
                            });
                        }
                        break;
                    case DataSyncFor.PatientsConsentData:
                        // Consent is checked only after a login-time consent sync, and only when
                        // the IsConsentEnabled setting is true and an approval is still pending;
                        // the pincode-origin flag is cleared before the consent page opens.
                        if (syncFrom == Pages.LoginPage && Convert.ToBoolean(await new SettingsService().GetSettingsValueByKeyAsync("IsConsentEnabled")) && await new PatientConsentService().IsConsentApprovalPending())
                        {
                            Preferences.Set("IsComingFromPincodePage", false);
                            ForceNavigateToPage(new InformedConsentPage());
                        }
                        break;
                }
            }
            else if (_cancellationTokenSourceInstance != null && !_cancellationTokenSourceInstance.IsCancellationRequested)
            {
                // Failures are handled only while the shared source exists and has not been
                // cancelled. Both branches that act cancel it, so parallel syncs failing the same
                // way after that do not trigger the handling again.
                if (syncFrom != Pages.InitializationPage && result.ErrorCode == ErrorCodes.MismatchError)
                {
                    // A mismatch whose LastModifiedOn equals the default date gets a full reset:
                    // syncs are cancelled, stored tokens and PIN are deleted, launch status
                    // returns to BeforeLogin, and after an alert the app restarts at the
                    // initialization page. Other mismatches show the static configuration page.
                    if (result.LastModifiedOn == GenericMethods.GetDefaultDateTime())
                    {
                        _cancellationTokenSourceInstance.Cancel();
                        await Task.Delay(50);
                        await new SecureStorageService().Delete("AccessTokenKey", "RefreshTokenKey", "PinCodeKey");
                        new UserPreferencesService().SaveUserPreference(new UserPreferencesModel { Key = "AppLaunchStatus", Value = Convert.ToString((int)AppLaunchStatus.BeforeLogin) });
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert(GetResourceValueByKey("AlertTitleKey"), "Configuration Mismatch, There is inconsistency in the configuration data due to which the app cannot be started. Please contact your system administrator.", GetResourceValueByKey("AlertOkKey"));
                            ForceNavigateToPage(new InitializationPage(false));
                        });
                    }
                    else
                    {
                        ForceNavigateToPage(new AppStaticPage(ErrorCodes.MismatchError.ToString(), "Config_Icon.svg"));
                    }
                }
                else if ((int)result.ErrorCode == (int)ErrorCodes.RefreshTokenRequired || (int)result.ErrorCode == (int)ErrorCodes.InvalidRefreshToken ||
                    (int)result.ErrorCode == (int)ErrorCodes.TokenExpired)
                {
                    // Token errors cancel all syncs, delete stored credentials, show the localized
                    // expiry message and send the user to a new login page.
                    _cancellationTokenSourceInstance.Cancel();
                    await new SecureStorageService().Delete("AccessTokenKey", "RefreshTokenKey", "PinCodeKey");
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayMessageAsync("TokenExpiredErrorMessageKey", false, false);
                        ForceNavigateToPage(new LoginPage());
                    });
                }
            }
        }

        /// <summary>
        /// Returns 1 for syncs the caller awaits, 2 for background syncs and 0 for skip. FirstTimeOnly
        /// entries count only for the settings and menu groups on a first login. RestTimeOnly
        /// entries count only when isFirstTime is false.
        /// </summary>
        private int ShouldSyncAwaited(bool isFirstTime, SyncConfigurationModel syncConfiguration)
        {
            // Entries not covered by a case, including FirstTimeOnly entries outside the settings
            // and menu groups, fall through to 0. For example, RestTimeOnly with
            // FirstAsyncRestSync returns 1 on a later login and 0 on the first one.
            switch (syncConfiguration.SyncTimes)
            {
                case SyncTimes.FirstTimeOnly:
                    if (isFirstTime && (syncConfiguration.GroupName == ServiceSyncGroups.SettingsGroup || syncConfiguration.GroupName == ServiceSyncGroups.MenuGroup))
                    {
                        switch (syncConfiguration.SyncTypes)
                        {
                            case SyncTypes.AllAsync:
                            case SyncTypes.FirstAsyncRestSync:
                                return 2;
                            case SyncTypes.FirstSyncRestAsync:
                            case SyncTypes.AllSync:
                                return 1;
                        }
                    }
                    break;
                case SyncTimes.FirstAndRestTime:
                    switch (syncConfiguration.SyncTypes)
                    {
                        case SyncTypes.AllAsync:
                            return 2;
                        case SyncTypes.FirstAsyncRestSync:
                            return isFirstTime ? 2 : 1;
                        case SyncTypes.FirstSyncRestAsync:
                            return isFirstTime ? 1 : 2;
                        case SyncTypes.AllSync:
                            return 1;
                    }
                    break;
                case SyncTimes.RestTimeOnly:
                    if (!isFirstTime)
                    {
                        switch (syncConfiguration.SyncTypes)
                        {
                            case SyncTypes.AllAsync:
                            case SyncTypes.FirstSyncRestAsync:
                                return 2;
                            case SyncTypes.FirstAsyncRestSync:
                            case SyncTypes.AllSync:
                                return 1;
                        }
                    }
                    break;
            }
            return 0;
        }
        #endregion

        #region Public Methods
        public CYVIVANGradientBackgroundView SetGradientBackground(View pageView, GradientPosition gradientPosition = GradientPosition.Start, bool isAddEditPage = false)
        {
            // The add/edit flag picks the lighter gradient style, and the position is passed as
            // the enum's name.
            CYVIVANGradientBackgroundView gradientBackgroundView = new CYVIVANGradientBackgroundView
            {
                Style = (Style)Application.Current.Resources[isAddEditPage ? "lightGradientBackgroundStyle" : "GradientBackgroundStyle"],
                GradientStartPosition = gradientPosition.ToString(),
                Content = pageView
            };
            return gradientBackgroundView;
        }

        /// <summary>
        /// Function to log error
        /// </summary>
        /// <param name="errorLocation"></param>
        /// <param name="ex"></param>
        public void LogErrors(string errorLocation, Exception ex)
        {
            // A new BaseService is created for each call, and errors are written through it.
            new BaseService().LogErrors(errorLocation, ex);
        }

        /// <summary>
        /// Function to display pop up alert
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public async Task DisplayAlertMessageAsync(string errorMessage, bool isGroupCalled = true)
        {
            // The busy indicator is cleared before the alert. Passing false loads CommonGroup
            // first, which replaces this page's _resourceData with that group only.
            App.ShowBusyIndicator = false;
            if (!isGroupCalled)
                await GetResourceGroupsAsync(new string[] { "CommonGroup" });
            await DisplayAlert(GetResourceValueByKey("AlertTitleKey"), errorMessage, GetResourceValueByKey("AlertOkKey"));
        }

        /// <summary>
        /// Function to display pop up alert
        /// </summary>
        /// <param name="errorConstant"></param>
        /// <returns></returns>
        public async Task<bool> DisplayMessageAsync(string errorConstant, bool isGroupCalled = true, bool showCancel = false)
        {
            // Resources are loaded before the busy indicator is cleared, so it stays visible
            // during the load.
            if (!isGroupCalled)
                await GetResourceGroupsAsync(new string[] { "CommonGroup" });

            App.ShowBusyIndicator = false;
            // With showCancel the user's choice is returned (true for OK). Without it only OK is
            // offered, and the method returns true once the alert closes.
            if (showCancel)
            {
                return await DisplayAlert(GetResourceValueByKey("AlertTitleKey"), GetResourceValueByKey(errorConstant), GetResourceValueByKey("AlertOkKey"), GetResourceValueByKey("AlertCancelKey"));
            }
            else
            {
                await DisplayAlert(GetResourceValueByKey("AlertTitleKey"), GetResourceValueByKey(errorConstant), GetResourceValueByKey("AlertOkKey"));
                return true;
            }
        }

        /// <summary>
        /// Function to set opacity in tabs
        /// </summary>
        /// <param name="clickedContentView"></param>
        public void ResetListTab(CYVIVANLabel clickedContentView, Grid _tabGrid)
        {
            // The grid is read as pairs: a label at each even index and its underline BoxView
            // right after it.
            const int TAB_CHILDREN_COUNT = 2;
            for (int i = 0; i < _tabGrid.Children.Count; i += TAB_CHILDREN_COUNT)
            {
                if (_tabGrid.Children[i] is CYVIVANLabel)
                {
                    ((CYVIVANLabel)_tabGrid.Children[i]).TextColor = Color.FromHex(Application.Current.Resources["TabDisabledColor"].ToString());
                    ((CYVIVANLabel)_tabGrid.Children[i]).FontAttributes = FontAttributes.None;
                }
                // All labels and underlines are first set to the disabled colour, and underline
                // height is set to 0, so only the clicked tab stands out afterwards.
                if ((i + 1) < _tabGrid.Children.Count && _tabGrid.Children[i + 1] is BoxView)
                {
                    ((BoxView)_tabGrid.Children[i + 1]).Color = Color.FromHex(Application.Current.Resources["TabDisabledColor"].ToString());
                    ((BoxView)_tabGrid.Children[i + 1]).HeightRequest = 0;
                }
            }

            // The clicked label must be a direct child of the grid and must be followed by a
            // BoxView; the selected tab gets the enabled colour on both, a 3-unit underline and
            // bold text.
            int itemIndex = _tabGrid.Children.IndexOf(clickedContentView);
            if (_tabGrid.Children[itemIndex] is CYVIVANLabel)
            {
                ((CYVIVANLabel)_tabGrid.Children[itemIndex]).TextColor = ((BoxView)_tabGrid.Children[itemIndex + 1]).Color = Color.FromHex(Application.Current.Resources["TabEnabledColor"].ToString());
                ((BoxView)_tabGrid.Children[itemIndex + 1]).HeightRequest = 3;
                ((CYVIVANLabel)_tabGrid.Children[itemIndex]).FontAttributes = FontAttributes.Bold;
            }
        }

        /// <summary>
        /// Function to check if permission is granted or not
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        public async Task<bool> CheckPermissionStatusAsync(Permission permission)
        {
            var status = PermissionStatus.Unknown;
            status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            // A denied permission on iOS opens the app settings instead of asking again; other
            // non-granted states trigger a request.
            if (status != PermissionStatus.Granted)
            {
                if (status == PermissionStatus.Denied && Device.RuntimePlatform == Device.iOS)
                {
                    CrossPermissions.Current.OpenAppSettings();
                }
                else
                {
                    await CrossPermissions.Current.RequestPermissionsAsync(permission);
                }
                // Status is read again after the prompt or after opening settings, and the method
                // returns true only for Granted.
                status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            }
            return status == PermissionStatus.Granted;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Function to check internet connection
        /// </summary>
        /// <returns></returns>
        protected bool CheckInternetConnection()
        {
            // Creates a new BaseService for each check and returns its answer on connectivity.
            return new BaseService().CheckInternet();
        }

        /// <summary>
        /// Function to check offline support
        /// </summary>
        /// <returns></returns>
        protected async Task<bool> CheckOfflineSupportAsync()
        {
            string offlineSupport = await new SettingsService().GetSettingsValueByKeyAsync("CheckOflineSupportKey");
            // A missing or blank setting means no offline support. Other text goes through
            // Convert.ToBoolean, so a value other than true or false throws FormatException.
            return !string.IsNullOrWhiteSpace(offlineSupport) && Convert.ToBoolean(offlineSupport);
        }


        /// <summary>
        /// Function to display pop up alert
        /// </summary>
        /// <param name="errorConstant"></param>
        /// <returns></returns>
        protected async Task<bool> ConfirmationMessageAsync(string errorConstant)
        {
            // The busy indicator is hidden before asking. Any exception is logged and read as the
            // user declining, so callers get false.
            try
            {
                App.ShowBusyIndicator = false;
                return await DisplayAlert(GetResourceValueByKey("AlertTitleKey"), GetResourceValueByKey(errorConstant), GetResourceValueByKey("AlertOkKey"), GetResourceValueByKey("AlertCancelKey"));
            }
            catch (Exception exception)
            {
                LogErrors($"{_FILE_NAME}.{nameof(ConfirmationMessageAsync)}()", exception);
                return false;
            }
        }

        /// <summary>
        /// Function to check environment, Autheticate and registed device on server
        /// </summary>
        /// <returns></returns>
        protected async Task LoginAuthAsync(BaseDTO response, string userNameWithEnv, string password, bool isEnvironmentCheckRequired = true)
        {
            string userNameWithoutEnv = string.Empty;
            bool isEnvironmentChanged = false;

            // The environment check reuses response fields: on success CreatedBy holds the user
            // name without its environment part, and ErrorDescription holds "true" or "false" for
            // whether the environment changed. On failure the method returns with the check's
            // error left in response.
            if (isEnvironmentCheckRequired)
            {
                await new AuthService().CheckEnvironmentAsync(response, userNameWithEnv);
                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    userNameWithoutEnv = response.CreatedBy;
                    isEnvironmentChanged = !string.IsNullOrWhiteSpace(response.ErrorDescription) && Convert.ToBoolean(response.ErrorDescription);
                }
                else
                    return;
            }
            else
                userNameWithoutEnv = userNameWithEnv;

            if (!string.IsNullOrWhiteSpace(userNameWithoutEnv))
            {
                // Login outcomes that need another step replace the main page: PIN set-up, SMS
                // confirmation, or a new-password page that receives the credentials. All other
                // codes stay in response for the caller.
                await new AuthService().LoginAsync(userNameWithoutEnv, password, isEnvironmentChanged, response, App.HttpClientInstance);
                switch (response.ErrorCode)
                {
                    case ErrorCodes.Pincode:
                        Application.Current.MainPage = new BaseKeyPadPage("SetPasscodePageKey");
                        break;
                    case ErrorCodes.SMSAuthentication:
                        Application.Current.MainPage = new BaseKeyPadPage("SmsConfirmationPageKey");
                        break;
                    case ErrorCodes.PasswordExpired:
                        Application.Current.MainPage = new NewPasswordPage(userNameWithoutEnv, password);
                        break;
                }
            }
            else
            {
                // An empty user name after the environment step skips the login call and reports
                // InputError.
                response.ErrorCode = ErrorCodes.InputError;
            }
        }

        /// <summary>
        /// Function to create control for the page
        /// </summary>
        /// <param name="currentQuestion"></param>
        /// <returns></returns>
        protected IDynamicPageControl CreateControlInstance(ControlModel currentQuestion)
        {
            try
            {
                // Selection controls get their OptionSelectList filled on the question before the
                // control is returned, so the control can read it.
                switch (currentQuestion.ControlType.ToEnum<DynamicControls>(true))
                {
                    case DynamicControls.Label:
                        return new DynamicLabelControl();
                    case DynamicControls.Entry:
                    case DynamicControls.Numeric:
                    case DynamicControls.String:
                        return new DynamicEntryControl();
                    case DynamicControls.Button:
                        return new DynamicButtonControl();
                    case DynamicControls.SingleSelect:
                    case DynamicControls.Relation:
                        currentQuestion.OptionSelectList = new DynamicPageService().GetOptionSelectList(currentQuestion);
                        return new DynamicSingleSelectText();
                    case DynamicControls.PictureOptions:
                        currentQuestion.OptionSelectList = new DynamicPageService().GetOptionSelectList(currentQuestion);
                        return new DynamicSingleSelectImage();
                    case DynamicControls.Boolset:
                    case DynamicControls.MultiSelect:
                    case DynamicControls.Options:
                    case DynamicControls.MultiSelectRelation:
                        currentQuestion.OptionSelectList = new DynamicPageService().GetOptionSelectList(currentQuestion);
                        return new DynamicMultiSelectControl();
                    case DynamicControls.DatePicker:
                    case DynamicControls.Date:
                        return new DynamicDatePickerControl();
                    case DynamicControls.TimePicker:
                    case DynamicControls.Time:
                        return new DynamicTimePickerControl();
                    case DynamicControls.DateTimePicker:
                    case DynamicControls.DateTime:
                        return new DynamicDateTimePickerControl();
                    case DynamicControls.Bool:
                        return new DynamicSwitchControl();
                    // WebView and RichText both map to the web-view control.
                    case DynamicControls.WebView:
                        return new DynamicWebViewControl();
                    case DynamicControls.Slidebar:
                        return new DynamicSlideBarControl();
                    case DynamicControls.RichText:
                        return new DynamicWebViewControl();
                    case DynamicControls.Editor:
                    case DynamicControls.Text:
                        return new DynamicEditorControl();
                    // Unknown types and any exception while converting or loading options give
                    // null, so callers must check for it.
                    default:
                        return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Function to create app logo
        /// </summary>
        /// <returns></returns>
        protected ContentView CreateAppLogo()
        {
            // The logo view takes its layout from the "appLogoStyle" resource and wraps the app
            // logo SVG at the Logo size.
            ContentView appLogoView = new ContentView()
            {
                Style = (Style)Application.Current.Resources["appLogoStyle"],
                Content = new CYVIVANSvgImageView(svgPath: "SRC_App_logo.svg", svgHeight: SVGImageSize.Logo, svgWidth: SVGImageSize.Logo)
            };
            return appLogoView;
        }

        protected CYVIVANSvgImageView CreateImageIcon()
        {
            // Returns an icon placed at the top-right of its container with fixed margins; callers
            // can later change its source.
            return new CYVIVANSvgImageView("Blank.svg", SVGImageSize.CommonSize, SVGImageSize.CommonSize)
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 17, 10, 0)
            };
        }

        protected string CalculateStepLabelValue(bool isPrevious = false)
        {
            int stepsCount = 0;
            // The flow type defaults to 1 when never stored; flow 3 shows no step label. A step
            // setting that is not loaded reads as an empty string, which Convert.ToInt32 rejects
            // with FormatException.
            switch (Preferences.Get("RegistrationFlowTypeKey", 1))
            {
                case 1:
                    stepsCount = Convert.ToInt32(GetSettingsValueByKey("OnelinkFlowStepsKey"));
                    break;
                case 2:
                    stepsCount = Convert.ToInt32(GetSettingsValueByKey("LoginFlowStepsKey"));
                    break;
                case 3:
                    stepsCount = 0; //No steps are shown for this flow, passing default value here
                    break;
            }

            if (stepsCount > 0)
            {
                // The next or previous step is stored and formatted with the total. For example,
                // total 4 and current 2 give step 3 and the label for 3 of 4. Going past the total
                // returns an empty string and leaves the stored step unchanged.
                int currentStepCount = Preferences.Get("RegistrationCurrentStepKey", 0);
                int stepNo = isPrevious ? currentStepCount - 1 : currentStepCount + 1;
                if (stepNo > stepsCount)
                    return string.Empty;
                Preferences.Set("RegistrationCurrentStepKey", stepNo);
                return string.Format(GetResourceValueByKey("StepsLabelKey"), stepNo, stepsCount);
            }
            return string.Empty;
        }

        public List<OptionSelectModel> Options(List<ResourceModel> resources, long selectedValue = 0, string selectedKey = "", bool isSorting = false)
        {
            List<OptionSelectModel> options = new List<OptionSelectModel>();
            // A resource is marked selected if its id equals selectedValue or its key equals
            // selectedKey. With the default arguments, any resource with id 0 or an empty key is
            // marked selected.
            foreach (ResourceModel resource in resources)
            {
                options.Add(new OptionSelectModel
                {
                    Key = resource.ResourceKey,
                    OptionID = resource.ResourceId,
                    DisplayText = resource.ResourceValue,
                    IsSelected = resource.ResourceId == selectedValue || resource.ResourceKey == selectedKey
                });
            }
            // Sorting is by DisplayText only when asked; otherwise the resource order is kept.
            if (isSorting)
                return options.OrderBy(x => x.DisplayText).ToList();
            return options;
        }
        #endregion

        #region Validation Methods
        /// <summary>
        /// Walks the page's Content, so every control under it is validated, however deeply it is
        /// nested.
        /// </summary>
        public bool IsFormValid()
        {
            // _pageControls is cleared first, so only the controls the page now holds are validated.
            this._pageControls.Clear();
            this.GetChildren(this.Content);
            return RunValidation(this._pageControls);
        }
        /// <summary>
        /// The view passed in must be a ContentView, because it is cast before its Content is
        /// walked; this limits validation to one section of the page.
        /// </summary>
        public bool IsFormValid(View view)
        {
            this._pageControls.Clear();
            this.GetChildren(((ContentView)view).Content);
            return RunValidation(this._pageControls);
        }
        private void GetChildren(View view)
        {
            if ((view) is Layout<View>)
            {
                // All children of a layout are added before any of them is visited, so the list
                // holds each level's views ahead of their descendants.
                var children = ((Layout<View>)view).Children.ToList();
                this._pageControls.AddRange(children);

                foreach (var child in children)
                {
                    this.GetChildren(child);
                }
            }
            else
            {
                // Single-content containers are matched by exact type, so a subclass of
                // ContentView, ScrollView or Frame other than the gradient view is added to the
                // list, but its content is not visited.
                if ((view).GetType() == typeof(ContentView))
                {
                    var childView = ((ContentView)view).Content;
                    this._pageControls.Add(childView);
                    this.GetChildren(childView);
                }
                else if ((view).GetType() == typeof(ScrollView))
                {
                    var childView = ((ScrollView)view).Content;
                    this._pageControls.Add(childView);
                    this.GetChildren(childView);
                }
                else if ((view).GetType() == typeof(Frame))
                {
                    var childView = ((Frame)view).Content;
                    this._pageControls.Add(childView);
                    this.GetChildren(childView);
                }
                else if ((view).GetType() == typeof(CYVIVANGradientBackgroundView))
                {
                    var childView = ((CYVIVANGradientBackgroundView)view).Content;
                    this._pageControls.Add(childView);
                    this.GetChildren(childView);
                }
            }
        }

        private bool RunValidation(List<View> pageControls)
        {
            // Every listed control is validated even after one has failed, so each shows its own
            // state; the result is true only if all are valid.
            bool isFormValid = true;
            pageControls.ForEach(control =>
            {
                // Matching is by the runtime type's short name, so only these five exact types
                // take part, and subclasses of them are skipped.
                switch (control.GetType().Name)
                {
                    case "CYVIVANAdvanceEntry":
                        var advanceEntry = (CYVIVANAdvanceEntry)control;
                        advanceEntry.ValidateControl(true);
                        isFormValid = isFormValid ? advanceEntry.IsValid : false;
                        break;

                    case "CYVIVANAdvanceNumericEntry":
                        var advanceNumericEntry = (CYVIVANAdvanceNumericEntry)control;
                        advanceNumericEntry.ValidateControl(true);
                        isFormValid = isFormValid ? advanceNumericEntry.IsValid : false;
                        break;

                    case "AdvanceCYVIVANBindablePicker":
                        var advanceCYVIVANBindablePicker = (AdvanceCYVIVANBindablePicker)control;
                        advanceCYVIVANBindablePicker.ValidateControl(true);
                        isFormValid = isFormValid ? advanceCYVIVANBindablePicker.IsValid : false;
                        break;

                    case "CYVIVANAdvanceEditor":
                        var advanceEditor = (CYVIVANAdvanceEditor)control;
                        advanceEditor.ValidateControl(true);
                        isFormValid = isFormValid ? advanceEditor.IsValid : false;
                        break;
                    case "CYVIVANAdvanceDateTimeControl":
                        var advanceDatePicker = (CYVIVANAdvanceDateTimeControl)control;
                        advanceDatePicker.ValidateControl(true);
                        isFormValid = isFormValid ? advanceDatePicker.IsValid : false;
                        break;
                }
                _ = isFormValid;
            });

            return isFormValid;
        }
        #endregion
    }
}
