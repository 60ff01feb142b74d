/*
 * Holds the string keys under which settings are stored, split by the section comments into PR_
 * keys for preferences and SS_ keys for secure storage. The key text, not the constant name,
 * identifies a stored entry, so changing a value strands anything saved under the old text. Some
 * names differ from their text, e.g. PR_IS_INITIAL_SYNC_COMPLETE stores under
 * "IsFirstSyncComplete".
 */
namespace TalmeDor.UK.Utilities
{
    /// <summary>
    /// Every member is a const string, so consuming code has the key text compiled in and a changed
    /// key only takes effect once that code is rebuilt.
    /// </summary>
    public class PreferencesAndSecureStorageConstants
    {
        // PREFERENCES
        public const string PR_REGISTRATION_FLOW_TYPE_KEY = "RegistrationFlowTypeKey";

        /// <summary>
        /// Same text as PR_REGISTRATION_FLOW_TYPE_KEY, so both constants address one stored entry:
        /// a value saved under either is read back under the other.
        /// </summary>
        public const string PR_APPOINTMENT_FLOW_TYPE_KEY = "RegistrationFlowTypeKey";

        public const string PR_REGISTRATION_CURRENT_STEP_KEY = "RegistrationCurrentStepKey";

        public const string PR_USER_PREF_SELECTED_ENVIRONMENT_KEY = "SelectedEnvironment";

        public const string PR_USER_PREF_LANGUAGE_KEY = "UserPrefLanguage";

        public const string PR_USER_MEDICATION_SEQUENCE_NUMBER_KEY = "UserMedicationSequenceNumber";

        public const string PR_STEPS_ENABLED_STATUS = "StepsEnabledStatus";

        public const string PR_HEARTRATE_ENABLED_STATUS = "HeartRateEnabledStatus";

        public const string PR_HEALTH_ENABLED_STATUS = "EnabledStatus";

        public const string PR_USER_PREF_APP_LAUNCH_STATUS_KEY = "AppLaunchStatus";

        public const string PR_LAST_WRONG_LOGIN_DATETIME_KEY = "LastWrongLoginDateTimeKey";

        public const string PR_APPLICATION_NAME_PROP_KEY = "AppName";

        public const string PR_IS_COMING_FROM_PINCODE_PAGE = "IsComingFromPincodePage";
        public const string PR_TOKEN_REFRESH_IN_PROGRESS = "TokenRefreshInProgress";
        

        public const string PR_SAFE_AREA_TOP_INSET_PROP_KEY = "SafeAreaTopInsetProp";
        public const string PR_SAFE_AREA_BOTTOM_INSET_PROP_KEY = "SafeAreaBottomInsetProp";


        public const string PR_IS_COLOR_SETTING_CHANGED = "IsColorSettingChanged";


        /// <summary>
        /// Original and current screen sizes use separate keys, so both pairs are stored side by
        /// side with the anchor coordinates.
        /// </summary>
        public const string PR_SCREEN_ORIGINAL_WIDTH = "ScreenOriginalWidth";

        public const string PR_SCREEN_ORIGINAL_HEIGHT = "ScreenOriginalHeight";

        public const string PR_SCREEN_WIDTH = "ScreenWidth";

        public const string PR_SCREEN_HEIGHT = "ScreenHeight";

        public const string PR_SCREEN_ANCHOR_X = "ScreenAnchorX";

        public const string PR_SCREEN_ANCHOR_Y = "ScreenAnchorY";

        public const string PR_PUBLIC_KEY = "PublicKey";

        public const string PR_IS_INITIAL_SYNC_COMPLETE = "IsFirstSyncComplete";

        public const string PR_IS_LEFT_ALIGNED = "IsLeftAligned";

        public const string PR_ALLOW_READ_COPY_CLIPBOARD = "AllowReadCopyClipboard";

        public const string PR_IS_CERTIFICATE_PINING_ENABLE_KEY = "CertificatePiningEnableKey";

        public const string PR_TEMP_URL = "TempUrl";

        public const string PR_TEMP_CLIENT_ID = "ClientId";

        public const string PR_TEMP_CLIENT_SECRET = "ClientSecret";

        public const string PR_IS_SCREEN_SHARING_ENABLED = "IsScreenSharingEnabled";

        public const string PR_UTC_TO_LOCAL_TIME_DIFF = "UtcToLocalTimeDiff";

        public const string PR_APPLICATION_SDK_VERSION_KEY = "AppVersion";
        /// <summary>
        /// The token and its changed flag are separate entries, so writing one leaves the other as
        /// it was.
        /// </summary>
        public const string PR_NOTIFICATION_TOKEN_KEY = "NotificationTokenKey";
        public const string PR_NOTIFICATION_TOKEN_CHANGED_KEY = "NotificationTokenChangedKey";

        public const string PR_IS_DARK_THEME_ENABLED = "IsDarkThemeEnabled";

        public const string PR_IS_BIOMETRIC_AUTH_PREFERRED = "IsBiometericAuthPreferred";

        public const string PR_APPOINTMENT_MENU_ID_KEY = "AppointmentMenuIDKey";

        public const string PR_APPOINTMENT_ID_KEY = "AppointmentIdKey";

        // SECURE STORAGE
        public const string SS_REFRESH_TOKEN_KEY = "RefreshTokenKey";

        /// <summary>
        /// The PR_ and SS_ prefixes only mark the section; the key text names no store, so where an
        /// entry lands depends on the call that uses the key.
        /// </summary>
        public const string SS_ACCESS_TOKEN_KEY = "AccessTokenKey";

        public const string SS_PINCODE_KEY = "PinCodeKey";

        public const string SS_USERNAME_KEY = "UserNameKey";

        public const string SS_ENC_KEY_KEY = "DbEncryptionKey";

        public const string SS_DEVICE_HANDLE_KEY = "DeviceHandleKey";

        /// <summary>
        /// Empty public constructor; the class holds only consts, so instances carry no state.
        /// </summary>
        public PreferencesAndSecureStorageConstants()
        {
        }
    }
}
