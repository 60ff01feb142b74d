/*
 * Sets up the Xamarin.Forms application and supplies two validation behaviors for a custom date
 * picker and a custom editor control. The App constructor fixes network settings, resets a set of
 * stored preferences, records screen dimensions and picks the first page. The sleep and resume
 * handlers share the static SleepDateTime: OnSleep stamps it, and OnResume passes it to
 * BaseService to decide whether the app goes back to InitializationPage. Static members such as
 * ShowBusyIndicator, the shared HttpClient and MasterPageInstance hold app-wide state. Each
 * behavior subscribes to its control's events when attached, runs the control's Validations list
 * in order, and publishes the first failing rule's message through ValidationError.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Acr.UserDialogs;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using XLabs.Ioc;
using XLabs.Platform.Device;

namespace TalmeDor.UK
{
    public class App : Xamarin.Forms.Application
    {
        #region Content Layout propeties

        /// <summary>
        /// Stamped with UTC time in OnSleep, and on Android in the constructor, then handed to
        /// BaseService.IsAppLockReached in OnResume; its default value has Year 1, which the
        /// constructor uses to tell that no time has been recorded yet.
        /// </summary>
        public static DateTimeOffset SleepDateTime;

        #endregion
        /// <summary>
        /// When non-empty on iOS, OnResume takes the lock path without asking BaseService.
        /// </summary>
        public static string NotificationTarget = string.Empty;
        public static string NotificationIdentifier = string.Empty;
        public static string LastPageBeforeSleep = string.Empty;
       
        private static HttpClient _httpClientInstance;
        /// <summary>
        /// Created on first read and returned on every later read, so all callers share one client
        /// and its settings.
        /// </summary>
        public static HttpClient HttpClientInstance
        {
            get
            {
                if (_httpClientInstance == null)
                {
                    _httpClientInstance = new HttpClient();
                }

                return _httpClientInstance;
            }
        }

        public static bool IsWorkingOnbackgroundMode = false;
        public static bool IsJailBroken = false;
        /// <summary>
        /// While true, OnResume does not reset MainPage to InitializationPage even when the lock is
        /// due.
        /// </summary>
        public static bool IsMediaOn = false;

        #region Attributes

        /// <summary>
        /// Kept only until the indicator is next shown or hidden; both of those paths clear it.
        /// </summary>
        private static string _showIndicatorText = string.Empty;
        private static bool _showBusyIndicator = false;
        public static bool IsBackHandled = false;
        public static bool HasLoadStared = false;
        public static bool IsDownloading = false;

        public EventHandler OnResumeHandler;
        private static MasterPage _masterPageInstance;

        /// <summary>
        /// Write-only: set it before switching ShowBusyIndicator to true so that the loading dialog
        /// shows this text.
        /// </summary>
        public static string IndicatorText
        {
            set
            {
                _showIndicatorText = value;
            }
        }

        public static bool ShowBusyIndicator
        {
            get
            {
                return _showBusyIndicator;
            }
            set
            {
                try
                {
                    // Only a real change is acted on, so setting the same value twice does not
                    // queue another show or hide.
                    if (_showBusyIndicator != value)
                    {
                        _showBusyIndicator = value;
                        // The UserDialogs calls are queued to the UI thread, so the setter can be
                        // used from background work; the field is already updated before the
                        // queued call runs.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // When shown, a non-empty IndicatorText is used once and then
                            // cleared; hiding clears it too.
                            if (value && !string.IsNullOrWhiteSpace(_showIndicatorText))
                            {
                                UserDialogs.Instance.Loading(_showIndicatorText).Show();
                                _showIndicatorText = string.Empty;
                            }
                            else
                            {
                                if (value)
                                {
                                    // Without stored text, a loading dialog with an empty message
                                    // is shown.
                                    UserDialogs.Instance.Loading("").Show();
                                }
                                else
                                {
                                    _showIndicatorText = string.Empty;
                                    UserDialogs.Instance.Loading().Hide();
                                    (UserDialogs.Instance.Loading()).Dispose();
                                }
                            }
                        });
                    }
                }
                catch (Exception err)
                {
                }
            }
        }

        #endregion

        #region Constructor

        public App()
        {
            // On iOS, named font sizes ignore the user's accessibility text scaling.
            Xamarin.Forms.Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            // Cleared through the field directly because the MasterPageInstance setter throws on
            // null.
            _masterPageInstance = null;
            // These are process-wide ServicePointManager settings: TLS 1.2 as the protocol,
            // OnValidateCertificate as the server certificate check, and up to 100 connections per
            // endpoint.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = OnValidateCertificate;
            ServicePointManager.DefaultConnectionLimit = 100;

            // Writes ScreenHeight, ScreenWidth and the two anchor values to Preferences on every
            // construction of App.
            InitializeDefaultHeightWidth();

            // These keys are overwritten on every construction of App, so registration progress,
            // the token-refresh flag, the colour-change flag and the safe-area insets start from
            // these values on each launch.
            Preferences.Set("RegistrationFlowTypeKey", 2);
            Preferences.Set("RegistrationCurrentStepKey", 0);

            Preferences.Set("AppName", "RENVEVAN_0_0_2");

            Preferences.Set("IsComingFromPincodePage", false);
            Preferences.Set("TokenRefreshInProgress", false);
            Preferences.Set("SafeAreaBottomInsetProp", 0.0);
            Preferences.Set("SafeAreaTopInsetProp", 0.0);
            Preferences.Set("IsColorSettingChanged", false);

            // On Android, if a page name survived from before sleep but no sleep time was recorded
            // (Year 1 is the default DateTimeOffset), the current UTC time is stored so OnResume
            // has a time to check against.
            if (Device.RuntimePlatform == "Android" && !string.IsNullOrWhiteSpace(LastPageBeforeSleep) && SleepDateTime.Year == 1)
            {
                SleepDateTime = GenericMethods.GetUTCDateTime();
            }

            // The server address entered on ServerUrl is asked for until one is stored.
            MainPage = string.IsNullOrWhiteSpace(Preferences.Get(PreferencesAndSecureStorageConstants.PR_TEMP_URL, string.Empty)) ? (Xamarin.Forms.Page)new ServerUrl() : new InitializationPage(false);
        }

        /// <summary>
        /// This method sets default values for height and width
        /// of devices.
        /// </summary>
        private void InitializeDefaultHeightWidth()
        {
            // Dividing by Density converts physical pixels to device-independent units; for
            // example, 1080 x 2340 pixels at density 2.625 gives about 411 x 891, which is under
            // the 475 cap.
            double screenHeightInPixels = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
            double screenWidthInPixels = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
            // Wider screens are mapped to a 475-wide layout with the same aspect ratio: 768 x 1024
            // units gives ScreenHeight 475*1024/768 = 633.33, ScreenWidth 475, ScreenAnchorX
            // (768-475)/2 = 146.5 and ScreenAnchorY 146.5*768/1024 = 109.875.
            if (screenWidthInPixels > 475)
            {
                Preferences.Set("ScreenHeight", (475 * screenHeightInPixels) / screenWidthInPixels);
                Preferences.Set("ScreenWidth", (double)475);
                Preferences.Set("ScreenAnchorX", (screenWidthInPixels - 475) / 2);
                Preferences.Set("ScreenAnchorY", ((screenWidthInPixels - 475) / 2) * screenWidthInPixels / screenHeightInPixels);
            }
            else
            {
                // Narrow screens use their full size with no offset.
                Preferences.Set("ScreenHeight", screenHeightInPixels);
                Preferences.Set("ScreenWidth", screenWidthInPixels);
                Preferences.Set("ScreenAnchorX", (double)0);
                Preferences.Set("ScreenAnchorY", (double)0);
            }
        }

        #endregion

        #region Application Event Handlers

        protected override void OnStart()
        {
#pragma warning disable CS0618 // Type or member is obsolete
            // Starts App Center with the Analytics and Crashes services for both platforms.
            AppCenter.Start("ios={ios-app-secret};android={android-app-secret};", typeof(Analytics), typeof(Crashes));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        public static MasterPage MasterPageInstance
        {
            get
            {
				return _masterPageInstance;
            }
            set
            {
                // Null is refused with an exception, so only the constructor can clear the field.
                if (value != null)
                {
					_masterPageInstance = value;
                }
                else
                {
                    throw new Exception("cannot set MasterPageInstance to null");
                }
            }
        }

        /// <summary>
        /// Called when [sleep].
        /// </summary>
        protected override async void OnSleep()
        {
            // Only the active Application instance records the sleep time and closes popups.
            if (Current == this)
            {
                SleepDateTime = GenericMethods.GetUTCDateTime();

                // pop the open popup unless it is a custom popup
                if (PopupNavigation.PopupStack != null)
                {
                    if (PopupNavigation.PopupStack.Count > 0)
                    {
                        // The type test looks at First() of the stack while PopAsync removes the
                        // top popup; when a single popup is open, these are the same page.
                        if (!(PopupNavigation.PopupStack.First() is CustomPopup))
                        {
                            await PopupNavigation.PopAsync(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when [resume].
        /// </summary>
        protected async override void OnResume()
        {
            // On iOS a pending notification target forces the lock; otherwise the lock depends on
            // BaseService's answer for SleepDateTime.
            bool mustLock = Device.RuntimePlatform == "iOS" && !string.IsNullOrWhiteSpace(App.NotificationTarget);
            if (!mustLock)
            {
                mustLock = await new BaseService().IsAppLockReached(SleepDateTime);
            }

            // Locking pops pages through the master page, then replaces MainPage with a new
            // InitializationPage; nothing is reset while IsMediaOn is true.
            if ((mustLock) && !IsMediaOn)
            {
                var mp = MasterPage.Instance;
                mp.PopPageAfterLock();
                App.Current.MainPage = new InitializationPage(false);
            }

            if (Device.RuntimePlatform == "iOS")
            {
                // Subscribers receive a null sender, and only iOS raises this handler.
                OnResumeHandler?.Invoke(null, new EventArgs());
            }
        }

        /// <summary>
        /// Validates the untrusted SSL certificate.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="certificate">Certificate</param>
        /// <param name="chain">Chain</param>
        /// <param name="sslPolicyErrors">SSL error policies</param>
        /// <returns>true/false</returns>
        private bool OnValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // The result comes from AuthService's check of the certificate's public key string;
            // when no certificate is given, null is passed.
            AuthService authService = new AuthService();
            return authService.ValidateCertificate(certificate?.GetPublicKeyString());
        }

        /// <summary>
        /// Gets the current device.
        /// </summary>
        /// <value>The current device.</value>
        private static IDevice CurrentDevice
        {
            // Resolved from the XLabs container on every read, so an IDevice implementation has to
            // be registered before this is used.
            get { return Resolver.Resolve<IDevice>(); }
        }

        #endregion
    }

    /// <summary>
    /// Date picker validation behavior.
    /// </summary>
    public class DatePickerValidationBehavior : Behavior<CustomControls.CYVIVANDatePicker>
    {
        #region Attributes

        /// <summary>
        /// Read-only key: only this behavior can set IsNotValid, which starts as true before any
        /// validation has run.
        /// </summary>
        static readonly BindablePropertyKey IsNotValidPropertyKey = BindableProperty.CreateReadOnly("IsNotValid", typeof(bool), typeof(DatePickerValidationBehavior), true);
        public static readonly BindableProperty IsNotValidProperty = IsNotValidPropertyKey.BindableProperty;

        static readonly BindablePropertyKey ValidationErrorPropertyKey = BindableProperty.CreateReadOnly("ValidationError", typeof(string), typeof(DatePickerValidationBehavior), string.Empty);
        public static readonly BindableProperty ValidationErrorProperty = ValidationErrorPropertyKey.BindableProperty;

        #endregion

        #region Properties

        /// <summary>
        /// True means a rule failed, the reverse of EditorValidationBehavior.IsValid.
        /// </summary>
        public bool IsNotValid
        {
            get { return (bool)GetValue(IsNotValidProperty); }
            private set { SetValue(IsNotValidPropertyKey, value); }
        }

        public string ValidationError
        {
            get { return (string)GetValue(ValidationErrorProperty); }
            private set { SetValue(ValidationErrorPropertyKey, value); }
        }

        #endregion

        #region PrivateAndProtectedMembers

        protected override void OnAttachedTo(CustomControls.CYVIVANDatePicker datePicker)
        {
            // Validation runs on focus and on date selection; Unfocused only syncs NullableDate
            // and Placeholder.
            datePicker.Focused += OnDatePickerFocused;
            datePicker.Unfocused += DatePicker_Unfocused;
            datePicker.DateSelected += OnDatePickerDateSelected;
            base.OnAttachedTo(datePicker);
        }

        void DatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            CustomControls.CYVIVANDatePicker dp = (CustomControls.CYVIVANDatePicker)sender;
            // When no placeholder is set, any date other than the fixed comparison date is copied
            // to NullableDate and written to Placeholder in MMM d, yyyy format; the fixed date
            // itself clears NullableDate. Convert.ToDateTime parses that fixed string with the
            // current culture.
            if (string.IsNullOrWhiteSpace(dp.Placeholder))
            {
                if (dp.Date != Convert.ToDateTime("10/12/1995").Date)
                {
                    dp.NullableDate = dp.Date;
                    dp.Placeholder = dp.Date.ToString("MMM d, yyyy");
                }
                else
                {
                    dp.NullableDate = null;
                }
            }
        }

        protected override void OnDetachingFrom(CustomControls.CYVIVANDatePicker datePicker)
        {
            // Removes the same three handlers added in OnAttachedTo, so a detached picker no
            // longer updates this behavior.
            datePicker.Focused -= OnDatePickerFocused;
            datePicker.DateSelected -= OnDatePickerDateSelected;
            datePicker.Unfocused -= DatePicker_Unfocused;
            base.OnDetachingFrom(datePicker);
        }

        void OnDatePickerFocused(object sender, FocusEventArgs e)
        {
            ValidateControl(sender);
        }

        void OnDatePickerDateSelected(object sender, DateChangedEventArgs e)
        {
            ValidateControl(sender);
        }

        void ValidateControl(object sender)
        {
            // On failure the message from the failing rule is kept; it is cleared only when the
            // picker is valid.
            this.IsNotValid = ValidateControl((CustomControls.CYVIVANDatePicker)sender);
            if (!IsNotValid)
            {
                ValidationError = string.Empty;
            }
        }

        /// <summary>
        /// Returns true when a rule fails. Rules run in list order, and the first failure writes
        /// its Value into ValidationError and stops the loop; an empty Validations list returns
        /// false, meaning valid.
        /// </summary>
        bool ValidateControl(CustomControls.CYVIVANDatePicker dp)
        {
            bool result = false;
            for (int i = 0; i < dp.Validations.Count; i++)
            {
                switch (dp.Validations[i].Key)
                {
                    case Enums.ValidationType.NotToday:
                        DateTime currentDate = DateTime.Now;
                        // Fails when the picked date equals today's local date.
                        result = (dp.Date.Date == new DateTime(currentDate.Year, currentDate.Month, currentDate.Day));
                        break;

                    case Enums.ValidationType.ValidationRange:
                        // Range is a "min-max" string split on '-'; each side is parsed with
                        // DateTime.TryParse, and the date fails when it lies before the first
                        // bound or after the second.
                        string[] range = dp.Range.Split('-');
                        DateTime minDate;
                        DateTime.TryParse(range[0], out minDate);
                        DateTime maxDate;
                        DateTime.TryParse(range[1], out maxDate);

                        result = (dp.Date < minDate || dp.Date > maxDate);
                        break;

                    default:
                        // Rule types not handled here never fail.
                        result = false;
                        break;
                }

                if (result)
                {
                    ValidationError = dp.Validations[i].Value;
                    return result;
                }
            }

            return result;
        }

        #endregion
    }

    /// <summary>
    /// This class is responsible for providing validation logic for CYVIVANEditor control.
    /// </summary>
    public class EditorValidationBehavior : Behavior<CustomControls.CYVIVANEditor>
    {
        #region Attributes

        /// <summary>
        /// Created per behavior instance; ValidationErrorColor defaults to Transparent and is not
        /// changed by the validation in this class.
        /// </summary>
        private readonly BindableProperty ValidationErrorColorPropertyKey = BindableProperty.Create("ValidationErrorColor", typeof(Color), typeof(EntryValidationBehavior), Color.Transparent, BindingMode.OneWay);

        /// <summary>
        /// IsValid starts true and binds TwoWay by default.
        /// </summary>
        private readonly BindableProperty IsValidPropertyKey = BindableProperty.Create("IsValid", typeof(bool), typeof(EntryValidationBehavior), true, BindingMode.TwoWay);

        private readonly BindableProperty ValidationErrorPropertyKey = BindableProperty.Create("ValidationError", typeof(string), typeof(EntryValidationBehavior), string.Empty, BindingMode.OneWay);

        #endregion

        #region Properties
        
        /// <summary>
        /// Unlike the date picker behavior, true here means every rule passed.
        /// </summary>
        public bool IsValid
        {
            get { return (bool)GetValue(IsValidPropertyKey); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        public string ValidationError
        {
            get { return (string)GetValue(ValidationErrorPropertyKey); }
            set { SetValue(ValidationErrorPropertyKey, value); }
        }

        public Color ValidationErrorColor
        {
            get { return (Color)GetValue(ValidationErrorColorPropertyKey); }
            set { SetValue(ValidationErrorColorPropertyKey, value); }
        }

        #endregion

        #region PrivateAndProtectedMembers

        protected override void OnAttachedTo(CustomControls.CYVIVANEditor editor)
        {
            // Validation runs on focus and on each text change, so the message updates while
            // typing.
            editor.Focused += OnEntryFocused;
            editor.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(editor);
        }

        protected override void OnDetachingFrom(CustomControls.CYVIVANEditor editor)
        {
            editor.Focused -= OnEntryFocused;
            editor.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(editor);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            ValidateControl(sender);
        }

        void OnEntryFocused(object sender, FocusEventArgs e)
        {
            ValidateControl(sender);
        }

        /// <summary>
        /// This method validates the CYVIVANEditor control
        /// </summary>
        /// <param name="sender">Sender</param>
        public void ValidateControl(object sender)
        {
            // Public so callers can run validation directly; on success ValidationError is
            // cleared, and on failure it holds the failing rule's message.
            this.IsValid = ValidateControl((CustomControls.CYVIVANEditor)sender);
            if (IsValid)
            {
                ValidationError = string.Empty;
            }
        }

        /// <summary>
        /// This method validates the CYVIVANEditor control on the basis of ValidationList
        /// </summary>
        /// <param name="editor">editor</param>
        /// <returns>true or false</returns>
        bool ValidateControl(CustomControls.CYVIVANEditor editor)
        {
            // Rules run in list order and stop at the first one that returns false; an editor with
            // no rules is valid.
            bool result = false;
            string text = editor.Text;
            if (editor.Validations.Count > 0)
            {
                for (int i = 0; i < editor.Validations.Count; i++)
                {
                    switch (editor.Validations[i].Key)
                    {
                        case Enums.ValidationType.IsRequired:
                            // Null, empty or whitespace-only text fails IsRequired.
                            result = !string.IsNullOrWhiteSpace(text);
                            break;

                        case Enums.ValidationType.ValidationRegxString:

                            try
                            {
                                // The match against editor.Pattern ignores case and is limited to
                                // 250 ms.
                                result = System.Text.RegularExpressions.Regex.IsMatch(text, editor.Pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                            }
                            catch (System.Text.RegularExpressions.RegexMatchTimeoutException e)
                            {
                                result = true;
                            }

                            break;

                        case Enums.ValidationType.MinimumLength:
                            if (!string.IsNullOrWhiteSpace(text))
                            {
                                // StyleId carries the minimum length: with StyleId "8", a
                                // 5-character text fails. Convert.ToInt16 throws if StyleId is not
                                // numeric.
                                result = (text.Length >= Convert.ToInt16(editor.StyleId));
                            }

                            break;

                        case Enums.ValidationType.ValidationRange:
                            // Range is "min-max"; with "18-65", the text "17" fails and "40"
                            // passes.
                            string[] range = editor.Range.Split('-');

                            // Text that is not a whole number fails the rule.
                            result = int.TryParse(editor.Text, out int enteredValue) && (enteredValue >= Convert.ToInt32(range[0])) && (enteredValue <= Convert.ToInt32(range[1]));
                            break;

                        default:
                            result = false;
                            break;
                    }

                    if (!result)
                    {
                        // Messages are templates. {0} becomes editor.ClassId and, for
                        // MinimumLength only, {1} becomes a space plus StyleId; for example, "{0}
                        // needs{1} characters" with ClassId "Name" and StyleId "8" gives "Name
                        // needs 8 characters".
                        string arg1 = string.Empty;
                        if (editor.Validations[i].Key == Enums.ValidationType.MinimumLength)
                        {
                            arg1 = " " + editor.StyleId;
                            ValidationError = editor.Validations[i].Value.Replace("{0}", editor.ClassId).Replace("{1}", arg1);
                        }
                        else
                        {
                            ValidationError = editor.Validations[i].Value.Replace("{0}", editor.ClassId);
                        }

                        return result;
                    }
                }

                return result;
            }
            else
            {
                result = true;
                return result;
            }
        }

        #endregion
    }
}
