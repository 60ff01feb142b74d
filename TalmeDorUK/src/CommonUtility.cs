/*
 * Holds the string constants that pages use to look up preferences, resource and setting groups,
 * resource texts and styles, together with the RegistrationFlowType enum and one icon size from
 * Enums. Nothing here computes anything; the values are read where a lookup needs them, so the
 * string must match the stored or defined key exactly. Changing a value therefore changes which
 * entry is found, while renaming only the constant leaves the lookup as it was.
 */
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Utilities
{
    /// <summary>
    /// Keys shared by the pages: preference keys, resource and setting group names, resource keys
    /// and style keys. Each value is the key itself.
    /// </summary>
    public static class CommonUtility
    {
        /// <summary>
        /// Which flow a password page is shown in; stored under RegistrationFlowTypeKey.
        /// </summary>
        public enum RegistrationFlowType
        {
            /// <summary>
            /// Numbering starts at 1, so default(RegistrationFlowType), which is 0, matches none of
            /// the three flows and falls to whatever branch handles an unknown value.
            /// </summary>
            RegisterFlow = 1,
            ForgotPasswordFlow = 2,
            ChangePasswordFlow = 3
        }

        #region Preference Keys
        /// <summary>
        /// Preference keys name the slot a value is saved under, so changing a string leaves values
        /// saved under the old string unread.
        /// </summary>
        public const string Key_ScreenWidth = "ScreenWidth";
        public const string Key_ScreenHeight = "ScreenHeight";
        public const string Key_ScreenAnchorX = "ScreenAnchorX";
        public const string Key_ScreenAnchorY = "ScreenAnchorY";
        public const string Key_SafeAreaTopInsetProp = "SafeAreaTopInsetProp";
        public const string RegistrationFlowTypeKey = "RegistrationFlowTypeKey";
        public const string UserNameKey = "UserNameKey";
        #endregion

        #region Groups
        /// <summary>
        /// Group names pick a set of resources or settings as a whole, apart from the resource keys
        /// below, which name single entries.
        /// </summary>
        public const string CommonGroup = "CommonGroup";
        public const string NewPasswordGroup = "NewPasswordGroup";
        public const string NoNetworkGroup = "NoNetworkGroup";
        public const string ShowMoreMenuGroup = "ShowMoreMenuGroup";
        public const string NotificationSettingsGroup = "NotificationSettingsGroup";
        #endregion

        #region Resource Keys
        /// <summary>
        /// Resource keys are looked up by exact string, so any change must be made both here and
        /// where the text is defined.
        /// </summary>
        public const string BackToLoginPageKey = "BackToLoginPageKey";
        public const string ChangePasswordHeaderKey = "ChangePasswordHeaderKey";
        public const string ConfirmNewPasswordEntryTextKey = "ConfirmNewPasswordEntryTextKey";
        public const string NewPasswordAndConfirmPasswordMismatchAlertKey = "NewPasswordAndConfirmPasswordMismatchAlertKey";
        public const string NewPasswordDefaultErrorMessageKey = "NewPasswordDefaultErrorMessageKey";
        public const string NewPasswordEntryTextKey = "NewPasswordEntryTextKey";
        public const string NewPasswordInstructionLabelKey = "NewPasswordInstructionLabelKey";
        public const string NewPasswordInvalidCredentialsKey = "NewPasswordInvalidCredentialsKey";
        public const string NewPasswordLoginButtonTextKey = "NewPasswordLoginButtonTextKey";
        public const string NewPasswordSameAsOldPasswordMessageKey = "NewPasswordSameAsOldPasswordMessageKey";
        public const string NewPasswordSuccessfullySetNewPasswordKey = "NewPasswordSuccessfullySetNewPasswordKey";
        public const string NewPasswordTitleLabelKey = "NewPasswordTitleLabelKey";
        public const string NoDataFromServiceKey = "NoDataFromServiceKey";
        public const string NoNotificationsTextKey = "NoNotificationsTextKey";
        public const string NotificationSettingsPageTitleKey = "NotificationSettingsPageTitleKey";
        public const string NotificationSettingsTimeLabelTextKey = "NotificationSettingsTimeLabelTextKey";
        public const string OldPasswordEntryPlaceholderTextKey = "OldPasswordEntryPlaceholderTextKey";
        public const string RecieveNotificationLabelTextKey = "RecieveNotificationLabelTextKey";
        #endregion

        #region Style Keys
        /// <summary>
        /// A style key must equal the key of the style it selects, letter for letter as spelled
        /// here, so the value and the style definition change together.
        /// </summary>
        public const string DarkBackgorundHeaderLabelStyle = "DarkBackgorundHeaderLabelStyle";
        public const string DarkBackgroundMediumLabelStyle = "DarkBackgroundMediumLabelStyle";
        public const string LightBackgroundPrimaryMediumLabelStyle = "LightBackgroundPrimaryMediumLabelStyle";
        public const string LightBackgroundSecondaryHighlightColor = "LightBackgroundSecondaryHighlightColor";
        public const string LightBackgroundSeparatorStyle = "LightBackgroundSeparatorStyle";

        /// <summary>
        /// Size of the small icons of the notification settings list.
        /// </summary>
        public const SVGImageSize VsmallImage = SVGImageSize.XSmall;
        #endregion
    }
}
