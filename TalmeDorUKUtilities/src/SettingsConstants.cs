/*
 * Declares one class made up only of public string constants, arranged in two named regions and
 * then a long ungrouped block. It has no methods and keeps no state, and nothing links one
 * constant to another at run time. Each member is a const, so the C# compiler copies its literal
 * into every assembly that uses it. A changed value therefore reaches that code only after it is
 * rebuilt. Ordinary string equality and the default dictionary comparer are exact, so case,
 * spelling and whitespace in each value decide what it matches.
 */
using System;

namespace TalmeDor.UK.Utilities
{
    /// <summary>
    /// No static modifier and no constructor are declared, so the compiler supplies a public
    /// parameterless constructor. Any instance holds nothing, because const members are reached
    /// only through the type name, as in SettingsConstants.S_COMMON_GROUP.
    /// </summary>
    public class SettingsConstants
    {
        #region GROUP KEYS
        /// <summary>
        /// All values in this region are distinct, so no two of these names give the same string.
        /// Several do not follow a name-plus-"Group" pattern, so code should use the constants
        /// rather than build the text from the names.
        /// </summary>
        public const string S_COMMON_GROUP = "CommonGroup";
        public const string S_COMMON_VALIDATION_GROUP = "CommonValidationGroup";
        public const string S_STORE_URL_GROUP = "StoreUrlGroup";
        public const string S_MESSAGES_GROUP = "MessagesGroup";
        /// <summary>
        /// The value ends in "Default" and has no "Group" suffix. A check such as EndsWith("Group")
        /// returns false for it, and for HealthData and MasterHealthData below.
        /// </summary>
        public const string S_OBSERVATION_DEFAULT_GROUP = "ObservationDefault";
        public const string S_SYNC_FROM_SERVER_GROUP = "SyncFromServerGroup";
        public const string S_SYNC_TO_SERVER_GROUP = "SyncToServerGroup";
        public const string S_SYNC_FROM_DEVICE_GROUP = "SyncFromDeviceGroup";
        public const string S_DASHBOARD_MEASUREMENT_GROUP = "DashboardMeasurementGroup";
        public const string S_NOTIFICATION_GROUP = "NotificationGroup";
        public const string S_HEALTH_DATA_GROUP = "HealthData";
        /// <summary>
        /// "MasterHealthData" ends with the whole of the HealthData value. A Contains or EndsWith
        /// test on "HealthData" therefore matches both constants, and only an exact comparison
        /// separates them.
        /// </summary>
        public const string S_MASTER_HEALTH_DATA_GROUP = "MasterHealthData";
        public const string S_DASHBOARD_PAGE_GROUP = "DashboardPageGroup";
        public const string S_DASHBOARD_TILE_HEIGHT_KEY = "DashboardTileHeight";
        public const string S_MEDICATION_GROUP = "MedicationGroup";
        public const string S_MASTER_PAGE_GROUP = "MasterPageGroupKey";
        public const string S_LAYOUT_STYLE_GROUP = "LayoutStyleGroup";
        public const string S_SVG_IMAGE_GROUP = "SvgImageGroup";
        public const string S_PROFILE_EDITABLE_GROUP = "ProfileEditableGroup";
        public const string S_QUESTIONNAIRE_GROUP = "QuestionnaireGroup";
        public const string S_FONT_SIZE_GROUP = "FontSizeGroup";
        /// <summary>
        /// "AllGroups" contains "Group" but ends in "Groups". Contains("Group") is true for it and
        /// EndsWith("Group") is false, which is the reverse of most of its neighbours.
        /// </summary>
        public const string S_ALL_GROUP = "AllGroups";
        /// <summary>
        /// "DurationFilter" is a prefix of the value of DURATION_FILTER_DATE_TIME_FORMAT. A
        /// StartsWith test on this value therefore matches both strings.
        /// </summary>
        public const string DURATION_FILTER = "DurationFilter";
        public const string DURATION_FILTER_DATE_TIME_FORMAT = "DurationFilterDateTimeFormat";
        public const string TIME_UNIT_GROUP = "TimeUnitGroup";
        public const string STYLES_GROUP = "StylesGroup";
        public const string R_FILE_GROUP = "FileGroup";
        public const string R_APPOINTMENTS_GROUP = "AppointmentsGroup";
        public const string S_DEVICE_TYPE_GROUP = "DeviceTypeGroup";
        public const string S_SUPPORTED_DEVICE_GROUP = "SupportedDeviceGroup";
        #endregion

        #region  STYLING OBJECTS FROM DICTIONARY KEYS 
        /// <summary>
        /// Every value in this region ends in "StyleKey" except three. SecondaryTextColorKey ends
        /// in "ColorKey", and ProgressBarColorSetting and BadgeCountLabelSetting end in "Setting",
        /// so a suffix test on "StyleKey" skips those three.
        /// </summary>
        public const string S_LISTITEM_TITLE_1_ROW_STYLE_KEY = "ListItemTitle1RowStyleKey";
        public const string S_LISTITEM_SUBTITLE_1_ROW_STYLE_KEY = "ListItemSubTitle1RowStyleKey";
        public const string S_LISTITEM_GRID_STYLE_KEY = "ListItemGridStyleKey";
        public const string S_SECONDARY_TEXT_COLOR_KEY = "SecondaryTextColorKey";
        /// <summary>
        /// The three DarkBackground values are the plain ListView1Row, ListItemTitle1Row and
        /// ListItemSubTitle1Row values with "DarkBackground" in front. For example,
        /// EndsWith("ListItemTitle1RowStyleKey") is true for both S_LISTITEM_TITLE_1_ROW_STYLE_KEY
        /// and its dark variant.
        /// </summary>
        public const string S_DARK_BACKGROUND_LISTVIEW_1_ROW_STYLE_KEY = "DarkBackgroundListView1RowStyleKey";
        public const string S_DARK_BACKGROUND_LISTITEM_TITLE_1_ROW_STYLE_KEY = "DarkBackgroundListItemTitle1RowStyleKey";
        public const string S_DARK_BACKGROUND_LISTITEM_SUBTITLE_1_ROW_STYLE_KEY = "DarkBackgroundListItemSubTitle1RowStyleKey";
        public const string S_LISTVIEW_1_ROW_STYLE_KEY = "ListView1RowStyleKey";
        public const string S_LISTVIEW_2_ROW_STYLE_KEY = "ListView2RowStyleKey";
        public const string S_LISTITEM_LEFT_TITLE_2_ROW_STYLE_KEY = "ListItemLeftTitle2RowStyleKey";
        public const string S_LISTITEM_RIGHT_TITLE_2_ROW_STYLE_KEY = "ListItemRightTitle2RowStyleKey";
        public const string S_LISTITEM_LEFT_SUBTITLE_2_ROW_STYLE_KEY = "ListItemLeftSubTitle2RowStyleKey";
        public const string S_LISTITEM_RIGHT_SUBTITLE_2_ROW_STYLE_KEY = "ListItemRightSubTitle2RowStyleKey";
        public const string S_FIELD_HEADER_STYLE_KEY = "FieldHeaderStyleKey";
        public const string S_PRIMARY_ENTRY_FIELD_STYLE_KEY = "PrimaryEntryFieldStyleKey";
        public const string S_SECONDARY_ENTRY_STYLE_KEY = "SecondaryEntryStyleKey";
        public const string S_DATE_PICKER_STYLE_KEY = "DatePickerStyleKey";
        public const string S_LISTVIEW_HEADER_STYLE_KEY = "ListViewHeaderStyleKey";
        public const string S_DARK_BACKGROUND_THEME_STYLE_KEY = "DarkBackgroundThemeStyleKey";
        public const string S_LIGHT_BACKGROUND_THEME_STYLE_KEY = "LightBackgroundThemeStyleKey";
        public const string S_PROGRESS_BAR_COLOR_SETTING = "ProgressBarColorSetting";
        public const string S_BADGE_COUNT_LABEL_SETTING = "BadgeCountLabelSetting";
        public const string S_PRIMARY_BUTTON_STYLE_KEY = "PrimaryButtonStyleKey";
        public const string S_SECONDARY_BUTTON_STYLE_KEY = "SecondaryButtonStyleKey";
        public const string S_TERTIARY_BUTTON_STYLE_KEY = "TertiaryButtonStyleKey";
        public const string S_TERTIARY_BLUE_BUTTON_STYLE_KEY = "TertiaryBlueButtonStyleKey";
        public const string S_DEFAULT_CHECKBOX_STYLE_KEY = "DefaultCheckboxStyleKey";
        public const string S_DEFAULT_RADIO_BUTTON_STYLE_KEY = "DefaultRadioButtonStyleKey";
        public const string S_PINCODE_BUTTON_STYLE_KEY = "PincodeButtonStyleKey";
        public const string S_TABS_LABEL_STYLE_KEY = "TabsLabelStyleKey";
        #endregion

        /// <summary>
        /// Most values in this block end in "UrlKey". The exceptions are DynamicPagesUrlKeys
        /// (plural), GetURLForCustomContentItemKey and ChatParticipantConversationSettings, so an
        /// EndsWith("UrlKey") filter leaves out those three.
        /// </summary>
        public const string S_TASK_LIST_URL_KEY = "GetTasksUrlKey";
        public const string S_ACCESS_TOKEN_URL_KEY = "AccessTokenUrlKey";
        public const string S_VERIFY_SMS_CODE_URL_KEY = "VerifySmsCodeUrlKey";
        public const string S_SET_NEW_PASSWORD_URL_KEY = "SetNewPasswordUrlKey";
        public const string S_PASSWORDSTRENGTH_URL_KEY = "PasswordStrengthUrlKey";
        public const string S_FORGOT_PASSWORD_URL_KEY = "ForgotPasswordUrlKey";
        public const string S_CHANGE_PASSWORD_URL_KEY = "ChangePasswordUrlKey";
        public const string S_USER_PROFILE_URL_KEY = "UserProfileUrlKey";
        public const string S_PROVIDER_PROFILE_URL_KEY = "ProviderProfileUrlWithoutBaseUrlKey";
        public const string S_PROFESSIONALS_PROFILE_URL_KEY = "ProfessionalsProfileUrlWithoutBaseUrlKey";
        public const string S_PROVIDER_MESSAGE_URL_KEY = "ProviderMessageUrlKey";
        public const string S_OBSERVATIONS_METADATA_URL_KEY = "ObservationMetadataUrlKey";
        public const string S_GET_OBSERVATIONS_URL_KEY = "ObservationUrlKey";
        public const string S_POST_OBSERVATIONS_URL_KEY = "PostObservationUrlKey";
        /// <summary>
        /// The name says CHAT but the value says "Message". The same holds for S_GET_CHAT_URL_KEY,
        /// so a text search for these keys by value must look for "PostMessageUrlKey" and
        /// "GetMessageUrlKey".
        /// </summary>
        public const string S_POST_CHAT_URL_KEY = "PostMessageUrlKey";
        public const string S_DYNAMIC_PAGE_GET_PAGES_URL_KEY = "DynamicPagesUrlKeys";
        public const string S_GET_QUESTIONNAIRE_URL_KEY = "GetQuestionnaireUrlKey";
        public const string S_GET_CHAT_URL_KEY = "GetMessageUrlKey";
        public const string S_GET_MENU_URL_KEY = "GetMenuUrlKey";
        public const string S_GET_MESSAGE_TOPICS_URL_KEY = "GetMessageTopicsUrlKey";
        public const string S_GET_EDUCATION_CONTENT_URL_KEY = "GetEducationContentUrlKey";
        public const string S_GET_IMPLICIT_EDUCATION_CONTENTS_URL_KEY = "GetImplicitEducationContentsUrlKey";
        public const string S_GET_URL_FOR_CUSTOM_CONTENT_ITEM_KEY = "GetURLForCustomContentItemKey";
        public const string S_POST_EDUCATION_CONTENT_URL_KEY = "PostEducationContentUrlKey";
        public const string S_POST_FINISH_WORKFLOW_ACTIVITY_URL_KEY = "PostFinishWorkflowActivityUrlKey";
        public const string S_GET_APPOINTMENTS_URL_KEY = "GetAppointmentsUrlKey";
        public const string S_GET_APPOINTMENT_TOKEN_URL_KEY = "GetAppointmentTokenUrlKey";
        public const string S_POST_USER_MEDICATION_URL_KEY = "PostUserMedicationUrlKey";
        public const string S_GET_MEDICATION_LIST_URL_KEY = "GetMedicationUrlKey";
        public const string S_GET_CARE_NETWORK_LIST_URL_KEY = "GetCareNetworkUrlKey";
        public const string S_GET_USER_MEDICATION_LIST_URL_KEY = "GetUserMedicationUrlKey";
        public const string S_GET_TIME_UNIT_URL_KEY = "GetTimeUnitUrlKey";
        public const string S_GET_DOSEAGE_FORM_URL_KEY = "GetDoseageFormUrlKey";
        public const string S_GET_DAIRY_DATA_URL_KEY = "GetDiaryDataUrlKey";
        public const string S_GET_CONVERSATION_LIST_URL_KEY = "GetConversationListUrlKey";
        public const string S_PATCH_CONVERSATION_LIST_URL_KEY = "PatchConversationListUrlKey";
        public const string S_CHAT_PARTICIPANT_CONVERSATION_SETTINGS_KEY = "ChatParticipantConversationSettings";
        /// <summary>
        /// "UnRegisterDeviceForNotificationUrlKey" ends with the full register value on the line
        /// above. A Contains or EndsWith test for the register key therefore also matches the
        /// unregister key.
        /// </summary>
        public const string S_REGISTER_DEVICE_FOR_NOTIFICATION_URL_KEY = "RegisterDeviceForNotificationUrlKey";
        public const string S_UNREGISTER_DEVICE_FOR_NOTIFICATION_URL_KEY = "UnRegisterDeviceForNotificationUrlKey";
        public const string S_GET_FILES_URL_KEY = "GetFilesUrlKey";
        public const string S_GET_ATTACHMENT_URL_KEY = "DocumentsWithAttachmentsUrlKey";

        public const string S_PAGES_WITH_DIFFERENT_HEADER_STYLES_KEY = "PagesWithDifferentHeaderStyleKey";
        public const string S_SYNC_TO_SERVER_WAIT_TIME_MINUTES_KEY = "SyncToServerWaitTimeMinutesKey";
        public const string S_APP_SCREEN_MAX_WIDTH_KEY = "AppScreenMaxWidthKey";
        public const string S_CLIENT_AUTH_KEY = "ClientAuthKey";
        public const string S_SETTINGS_RESOURCE_VERSION_KEY = "SettingsResourceVersionKey";
        public const string S_CHECK_OFLINE_SUPPORT_KEY = "CheckOflineSupportKey";
        /// <summary>
        /// S_DEFAULT_USER_LANGUAGE_KEY holds the same text, "DutchNederlandLocaleKey", as this
        /// constant. The two names are interchangeable in any string comparison, and a dictionary
        /// keyed by both would hold a single entry.
        /// </summary>
        public const string S_ENGLISH_US_LOCALE_KEY = "EnglishUSLocaleKey";
        public const string S_DUTCH_NEDERLAND_LOCALE_KEY = "DutchNederlandLocaleKey";
        public const string S_DEFAULT_USER_LANGUAGE_KEY = "DutchNederlandLocaleKey";
        public const string S_HTTP_REQUEST_TIMEOUT_MINS_KEY = "HttpRequestTimeoutMinsKey";
        public const string S_DEVICE_DATA_SYNC_TIMEOUT_SEC_KEY = "DeviceDataSyncTimeoutSecKey";
        public const string S_SMSCODE_LENGTH_KEY = "SmsCodeLengthKey";
        public const string S_PINCODE_LENGTH_KEY = "PincodeLengthKey";
        public const string S_CURRENT_APP_VERSION_VALUE_KEY = "CurrentAppVersionValueKey";
        public const string S_SMS_WRONG_COUNT_ALLOWED_KEY = "SmsWrongCountAllowedKey";
        public const string S_PINCODE_LOGIN_WRONG_ENTRY_KEY = "PincodeLoginWrongEntryKey";
        public const string S_LOGIN_WRONG_ATTEMPTS_COUNT_ENTRY_KEY = "LoginWrongAttemptsCountEntryKey";
        public const string S_SLEEP_TIME_INTERVAL_KEY = "SleepTimeIntervalKey";
        public const string S_DISABLE_LOGIN_TIME_KEY = "DisableLoginTimeKey";
        public const string S_APP_CLIENT_ID_KEY = "AppClientIDKey";
        public const string S_APP_CLIENT_SECRET_KEY = "AppClientSecretKey";
        public const string S_EMAIL_REGEX_KEY = "EmailRegexKey";
        public const string S_PHONE_NUMBER_REGEX_KEY = "PhoneNumberRegexKey";
        /// <summary>
        /// These three values, AllowUserRegistrationFromMobile, AllowReadCopyClipboard and
        /// IsConsentEnabled, have no "Key" suffix even where the name has one. The literal cannot
        /// be rebuilt from the constant's name.
        /// </summary>
        public const string S_ALLOW_USER_REGISTRATION_FROM_MOBILE_KEY = "AllowUserRegistrationFromMobile";
        public const string S_ALLOW_READ_COPY_CLIPBOARD_KEY = "AllowReadCopyClipboard";
        public const string S_IS_CONSENT_ENABLED = "IsConsentEnabled";
        public const string S_RESEND_SMS_CODE_DURATION_KEY = "ResendSmsCodeDurationKey";
        /// <summary>
        /// Each date-format value in this run is distinct and ends in "DateFormatKey". A suffix
        /// test on that text matches all of them, and also QuestionnaireAnswerDateFormatKey and
        /// AttachmentDateFormatKey declared further down.
        /// </summary>
        public const string S_DOB_DATE_FORMAT_KEY = "DOBDateFormatKey";
        public const string S_APPOINTMENT_DATE_FORMAT_KEY = "AppointmentDateFormatKey";
        public const string S_APPOINTMENT_STATUS_COLOR = "AppointmentStatusColor";
        public const string S_OBSERVATION_DATE_FORMAT_KEY = "ObservationDateFormatKey";
        public const string S_CHAT_DATE_FORMAT_KEY = "ChatDateFormatKey";
        public const string S_DIARY_DATE_FORMAT_KEY = "DiaryDateFormatKey";
        public const string S_DIARY_GROUP_DATE_FORMAT_KEY = "DiaryGroupDateFormatKey";
        public const string S_DIARY_DETAIL_DATE_FORMAT_KEY = "DiaryDetailDateFormatKey";
        public const string S_MEDICATION_DATE_FORMAT_KEY = "MedicationDateFormatKey";
        public const string S_CARE_NETWORK_DATE_FORMAT_KEY = "CareNetworkDateFormatKey";
        public const string S_FILES_DATE_FORMAT_KEY = "FilesDateFormatKey";
        public const string S_LOGIN_FLOW_STEPS_KEY = "LoginFlowStepsKey";
        public const string S_ONELINK_FLOW_STEPS_KEY = "OnelinkFlowStepsKey";
        public const string S_MAX_IMAGE_SIZE_KEY = "MaxImageSizeKey";
        /// <summary>
        /// "AllowedFileTypesGroup" differs by a single letter from the value of
        /// S_ALLOWED_FILE_TYPE_GROUP, "AllowedFileTypeGroup". They are separate keys, and swapping
        /// one constant for the other changes which string is compared.
        /// </summary>
        public const string S_ALLOWED_FILE_TYPES_GROUP = "AllowedFileTypesGroup";
        public const string S_ALLOWED_IMAGE_TYPE_GROUP = "AllowedImageTypeGroup";
        public const string S_PROVIDER_CIRCLE_IMAGE_DIMENSIONS_KEY = "ProviderCircleImageDimensionsKey";
        public const string S_MESSAGES_COUNT_CONTAINER_DIMENSIONS_KEY = "MessagesCountContainerDimensionsKey";
        public const string S_MEASUREMENT_DETAILS_GROUP = "MeasurementDetailsGroup";
        /// <summary>
        /// This value begins with a digit and equals none of the four filter values that follow.
        /// Comparing it against them with exact equality finds no match.
        /// </summary>
        public const string S_DEFAULT_DURATION_FILTER_KEY = "1W";
        /// <summary>
        /// The four filter values start with A, B, C and D in the order they are declared. An
        /// ordinal sort of them gives week, month, quarter, year, with the default value "1W" ahead
        /// of all four because '1' sorts before 'A'.
        /// </summary>
        public const string S_WEEK_FILTER_KEY = "Aweek";
        public const string S_MONTH_FILTER_KEY = "Bmonth";
        public const string S_QUARTER_FILTER_KEY = "Cquarter";
        public const string S_YEAR_FILTER_KEY = "Dyear";
        /// <summary>
        /// These four values and DURATION_FILTER_DATE_TIME_FORMAT all end in
        /// "FilterDateTimeFormat". A suffix test on that text matches all five.
        /// </summary>
        public const string S_WEEK_FILTER_DATE_TIME_FORMAT_KEY = "WeekFilterDateTimeFormat";
        public const string S_MONTH_FILTER_DATE_TIME_FORMAT_KEY = "MonthFilterDateTimeFormat";
        public const string S_YEAR_FILTER_DATE_TIME_FORMAT_KEY = "YearFilterDateTimeFormat";
        public const string S_YEAR_PLUS_FILTER_DATE_TIME_FORMAT_KEY = "YearPlusFilterDateTimeFormat";
        /// <summary>
        /// ShowHealthStatus, ShowLatestHeight, ShowLatestWeight and ShowBMI have no "Key" suffix,
        /// although the names end in KEY. Exact comparisons must use the literal as written.
        /// </summary>
        public const string S_SHOW_HEALTH_STATUS_KEY = "ShowHealthStatus";
        public const string S_SHOW_LATEST_HEIGHT_KEY = "ShowLatestHeight";
        public const string S_SHOW_LATEST_WEIGHT_KEY = "ShowLatestWeight";
        public const string S_SHOW_BMI_KEY = "ShowBMI";
        public const string S_CHARACTER_LENGTH_TODISPLAY_KEY = "LengthofCharacterTodisplay";
        /// <summary>
        /// TabsToShowOptionsKey, TabsToShowKey and TabsToShowTimeLineKey all begin with
        /// "TabsToShow". StartsWith("TabsToShow") selects all three, and only exact equality picks
        /// out one.
        /// </summary>
        public const string S_TABS_TO_SHOW_OPTIONS_KEY = "TabsToShowOptionsKey";
        public const string S_DEFAULT_BUTTON_HEIGHT_KEY = "DefaultButtonHeightKey";
        public const string S_END_DATE_TIME_FORMAT_KEY = "EndDateTimeFormatKey";
        public const string S_APPOINTMENT_TABS_KEY = "AppointmentTabsKey";
        public const string S_MAIN_LAYOUT_PADDING_KEY = "MainLayoutPadding";
        public const string S_IS_LEFT_ALIGNED_KEY = "IsLeftAlignedKey";
        /// <summary>
        /// The name speaks of a title bar, but the value is "HeaderTopPadding", which is the text
        /// any lookup or search will contain.
        /// </summary>
        public const string S_TITLE_BAR_TOP_PADDING_KEY = "HeaderTopPadding";
        public const string S_APPLICATION_LAYOUT_SPACING_KEY = "ApplicationLayoutSpacing";
        public const string S_GCM_PROJECT_ID_KEY = "GCMProjectIdKey";
        public const string S_NOTIFICATION_SERVICE_URL_KEY = "NotificationServiceUrlKey";
        public const string S_NOTIFICATION_HUB_ID_KEY = "NotificationHubIdKey";
        public const string S_NOTIFICATION_USER_TAGS_KEY = "NotificationUserTagsKey";
        public const string S_NOTIFICATION_CLIENT_SECRET_KEY = "NotificationClientSecretKey";
        public const string S_NOTIFICATION_CLIENT_ID_KEY = "NotificationClientIdKey";
        public const string CALL_INTERNAL_NOTIFICATION_SERVER = "CallInternalNotificationServer";
        public const string S_CALL_NOTIFICATION_REGISTER_KEY = "CallNotificationRegisterKey";
        public const string S_APPOINTMENT_STATUS_SERVICE_CALL_IN_SECONDS = "AppointmentStatusServiceCallInSeconds";
        public const string FOOTER_BACKGROUND_COLOR_KEY = "FooterBackgroundColorKey";
        public const string FOOTER_HEIGHT_PERCENTAGE_KEY = "FooterHeightPercentageKey";
        public const string HEADER_BACKGROUND_COLOR_KEY = "HeaderBackgroundColorKey";
        public const string HEADER_DIVISION_PERCENTAGE_KEY = "HeaderDivisionPercentageKey";
        public const string HEADER_HEIGHT_ANDROID_PERCENTAGE_KEY = "HeaderHeightAndroidPercentageKey";
        public const string HEADER_HEIGHT_IOS_PERCENTAGE_KEY = "HeaderHeightiOSPercentageKey";
        public const string ICON_SIZE_KEY = "IconSizeKey";
        public const string START_UP_INDEX_KEY = "StartUpIndexKey";
        /// <summary>
        /// The size values are bare words such as "LargeHeight", with no group or Key affix.
        /// "XLargeHeight", "XXLargeHeight" and "XXXLargeHeight" all end with "LargeHeight", so
        /// EndsWith("LargeHeight") matches four constants and only exact equality picks out one.
        /// </summary>
        public const string S_SVG_IMAGE_LARGE_HEIGHT_SIZE_KEY = "LargeHeight";
        public const string S_SVG_IMAGE_LARGE_WIDTH_SIZE_KEY = "LargeWidth";
        public const string S_SVG_IMAGE_MEDIUM_WIDTH_SIZE_KEY = "MediumWidth";
        public const string S_SVG_IMAGE_MEDIUM_HEIGHT_SIZE_KEY = "MediumHeight";
        public const string S_SVG_IMAGE_SMALL_HEIGHT_SIZE_KEY = "SmallHeight";
        public const string S_SVG_IMAGE_SMALL_WIDTH_SIZE_KEY = "SmallWidth";
        public const string S_SVG_IMAGE_DEFAULT_WIDTH_SIZE_KEY = "DefaultWidth";
        public const string S_SVG_IMAGE_DEFAULT_HEIGHT_SIZE_KEY = "DefaultHeight";
        public const string S_SVG_IMAGE_XXXLARGE_HEIGHT_SIZE_KEY = "XXXLargeHeight";
        public const string S_SVG_IMAGE_XXXLARGE_WIDTH_SIZE_KEY = "XXXLargeWidth";
        public const string S_SVG_IMAGE_XXLARGE_HEIGHT_SIZE_KEY = "XXLargeHeight";
        public const string S_SVG_IMAGE_XXLARGE_WIDTH_SIZE_KEY = "XXLargeWidth";
        public const string S_SVG_IMAGE_XLARGE_HEIGHT_SIZE_KEY = "XLargeHeight";
        public const string S_SVG_IMAGE_XLARGE_WIDTH_SIZE_KEY = "XLargeWidth";
        public const string S_SVG_IMAGE_XSMALL_HEIGHT_SIZE_KEY = "XSmallHeight";
        public const string S_SVG_IMAGE_XSMALL_WIDTH_SIZE_KEY = "XSmallWidth";
        public const string S_SVG_IMAGE_MICRO_HEIGHT_SIZE_KEY = "MicroHeight";
        public const string S_SVG_IMAGE_MICRO_WIDTH_SIZE_KEY = "MicroWidth";
        public const string S_SVG_IMAGE_TINY_HEIGHT_SIZE_KEY = "TinyHeight";
        public const string S_SVG_IMAGE_TINY_WIDTH_SIZE_KEY = "TinyWidth";
        public const string S_SVG_MARGIN_PERCENTAGE_KEY = "SvgMarginPercentage";
        public const string ST_SVG_LOGO_WIDTH_KEY = "LogoWidth";
        public const string ST_SVG_LOGO_HEIGHT_KEY = "LogoHeight";
        public const string S_INSTRUCTION_TEXT_LENGTH_KEY = "InstructionTextLengthKey";
        public const string S_QUESTIONNAIRE_ANSWER_DATE_FORMAT_KEY = "QuestionnaireAnswerDateFormatKey";
        /// <summary>
        /// "QuestionnaireOuterHtmlTextKey" ends with the S_OUTER_HTML_TEXT_KEY value,
        /// "OuterHtmlTextKey". A suffix or Contains test for the shorter key matches both.
        /// </summary>
        public const string S_QUESTIONNAIRE_OUTER_HTML_TEXT_KEY = "QuestionnaireOuterHtmlTextKey";
        public const string S_EDUCATION_CONTENT_GROUP = "EducationContentGroup";
        public const string S_OUTER_HTML_TEXT_KEY = "OuterHtmlTextKey";
        public const string S_VIDEO_BODY_TEXT_KEY = "VideoBodyTextKey";
        public const string S_URL_BODY_TEXT_KEY = "UrlBodyTextKey";
        public const string S_DOCUMENT_BODY_TEXT_KEY = "DocumentBodyTextKey";
        public const string S_TEXT_BODY_KEY = "TextBodyKey";
        public const string S_WIDTH_KEY = "WidthKey";
        /// <summary>
        /// "_files" is a prefix of "_filesdownload". StartsWith("_files") or Contains("_files") is
        /// true for both constants, so a check meant for the shorter key also catches the longer
        /// one unless it compares exactly.
        /// </summary>
        public const string S_FILES_DOWNLOAD_KEY = "_filesdownload";
        public const string S_FILES_KEY = "_files";
        public const string S_FILES_DOWNLOAD_URL_KEY = "FileDownloadUrlKey";
        /// <summary>
        /// The values made of "M" plus digits (here and in the menu and page keys below) are all
        /// distinct across the class. "M5" is a prefix of "M51", so StartsWith("M5") also matches
        /// S_CHAT_LIST_DETAILS_PAGE_FROM_PROVIDER_LIST_PAGE_KEY.
        /// </summary>
        public const string S_EDUCATION_PAGE_KEY = "M67";
        public const string S_SHOW_EXPLANATION_PAGE_KEY = "M95";
        public const string S_NO_OF_EDUCATION_CONTENT_KEY = "NoOfEducationContentKey";
        /// <summary>
        /// These three values are lowercase, and "name" is a common word. Case-sensitive comparison
        /// matches only "linkage", "downloadlink" and "name" spelled exactly so.
        /// </summary>
        public const string S_LINKAGE_TEXT_KEY = "linkage";
        public const string S_DOWNLOAD_LINK_TEXT_KEY = "downloadlink";
        public const string S_DOWNLOAD_NAME_TEXT_KEY = "name";
        public const string S_TASK_LIST_MENU_KEY = "M2";
        public const string S_MEDICAL_RECORD_DETAILS_PAGE_KEY = "M43";
        public const string S_CARE_NETWORK_WEB_PAGE_MENU_KEY = "M48";
        public const string S_CARE_NETWORK_PAGE_MENU_KEY = "M47";
        public const string S_CHAT_LIST_DETAILS_PAGE_KEY = "M45";
        public const string S_CHAT_LIST_DETAILS_PAGE_FROM_PROVIDER_LIST_PAGE_KEY = "M51";
        public const string S_SYSTEM_STRING_KEY = ">System.String>";
        public const string S_SELF_OBSERVATION_IDENTIFIER_KEY = "SelfObservationIdentifier";
        public const string S_QUESTIONNAIRE_PAGE_KEY = "M65";
        public const string S_LIGHT_GRAY_COLOR_KEY = "LightGrayColorKey";
        public const string S_LIGHT_RED_KEY = "LightRedKey";
        public const string S_LIGHT_GREEN_KEY = "LightGreenKey";
        public const string S_LIGHT_ORANGE_KEY = "LightOrangeKey";
        public const string S_RED_DOT_COLOR_KEY = "RedDotColorKey";
        public const string S_GREEN_DOT_COLOR_KEY = "GreenDotColorKey";
        public const string S_ORANGE_DOT_COLOR_KEY = "OrangeDotColorKey";
        public const string S_BAD_PROGRESS_GRAPH_LINE_COLOR_KEY = "BadProgressGraphLineColorKey";
        public const string S_GOOD_PROGRESS_GRAPH_LINE_COLOR_KEY = "GoodProgressGraphLineColorKey";
        public const string S_TABS_TO_SHOW_KEY = "TabsToShowKey";
        public const string S_MEDICATION_SYNC_DATE_TIME_KEY = "MedicationSyncDateTimeKey";
        public const string S_PRODUCT_GROUP_APPLIANCE_CODES_KEY = "ProductGroupApplianceCodesKey";
        public const string S_RZV_PROVISION_APPLIANCE_CODE_KEY = "RZVProvisionApplianceCodeKey";
        public const string S_BLOCK_PINING_KEY = "BlockPiningKey";
        public const string S_IS_JAIL_BREAKING_ENABLED_KEY = "IsJailBreakingEnabled";
        public const string S_MORE_MENU_PAGE_KEY = "M5";
        public const string S_CHANGE_PASSWORD_PAGE_KEY = "M60";
        public const string S_SHOW_BACKGROUND_SYNC_MESSAGE_KEY = "ShowBackgroundSyncMessageKey";
        public const string S_MAX_PHONE_NUMBER_KEY = "MaxPhoneNumberKey";
        public const string S_HOME_MEASUREMENT_TEXT_KEY = "HomeMeasurementTextKey";
        public const string S_IS_ENABLE_TOUCH_ID_KEY = "EnableTouchIDKey";
        public const string S_INFORMED_CONSENT_URL_KEY = "InformedConsentURL";
        public const string S_USER_CONSENT_URL_KEY = "UserConsentURL";
        public const string S_POST_USER_CONSENT_URL_KEY = "PostUserConsentUrlKey";
        public const string S_PATIENT_CONSENTS_URL_KEY = "PatientsConsentsUrlKey";
        public const string S_FREQUENCY_MIN_VALUE_KEY = "FrequencyMinValue";
        public const string S_FREQUENCY_MAX_VALUE_KEY = "FrequencyMaxValue";
        public const string S_FREQUENCY_STEP_COUNT_KEY = "FrequencyStepCount";
        public const string S_DOSEUNIT_MIN_VALUE_KEY = "DoseUnitMinValue";
        public const string S_DOSEUNIT_MAX_VALUE_KEY = "DoseUnitMaxValue";
        public const string S_DOSEUNIT_STEP_COUNT_KEY = "DoseUnitStepCount";
        public const string S_TABS_TO_SHOW_TIME_LINE_KEY = "TabsToShowTimeLineKey";
        public const string S_MOOD_ICONS_KEY = "MoodIconsKey";
        public const string S_DATE_WITH_DAY_NAME_FORMAT_KEY = "DateWithDayNameFormat";
        public const string S_DIARY_GROUP = "DiaryGroup";
        /// <summary>
        /// "Photo" is capitalised and "self" is lowercase. Under ordinal or default dictionary
        /// comparison, "photo" or "Self" would not match.
        /// </summary>
        public const string JSON_PHOTO_TEXT_KEY = "Photo";
        public const string JSON_SELF_TEXT_KEY = "self";
        public const string S_DASHBOARD_PAGE_KEY = "M1";
        public const string S_USER_LANGUAGE_KEY = "UserLanguage";
        public const string S_USER_TIMEZONE_KEY = "UserTimezone";
        public const string S_USER_CULTURE_KEY = "UserCulture";
        public const string S_CHAT_FILE_DOWNLOAD_TEXT_KEY = "FileDownloadTextKey";
        public const string S_DUMMY_BASE64_IMAGE_STRING_KEY = "DummyBase64ImageStringKey";
        public const string S_MSG_NAME_KEY = "MessageKey";
        public const string S_MSG_LENGTH_KEY = "MessageLengthKey";
        public const string S_DEFAULT_REPLY_HEIGHT_KEY = "DefaultReplyHeightKey";
        public const string S_DEFAULT_REPLY_MAX_HEIGHT_KEY = "DefaultReplyMaxHeightKey";
        /// <summary>
        /// The value says "Message" where the name says CHATS, so searches by value should use
        /// "MaxNoOfMessageToDisplayKey".
        /// </summary>
        public const string S_MAX_NO_OF_CHATS_TO_DISPLAY_KEY = "MaxNoOfMessageToDisplayKey";
        public const string S_ALLOW_SENDING_ATTACHMENTS_KEY = "AllowSendingAttachments";
        public const string S_AUTO_REFRESH_CHATS_TIME_INTERVAL_KEY = "AutoRefreshChatsTimeInterval";
        public const string S_SENT_MSG_VIEW_BG_COLOR_KEY = "SentMsgViewBgColorKey";
        public const string S_RECEIVED_MSG_VIEW_BG_COLOR_KEY = "ReceivedMsgViewBgColorKey";
        public const string S_RECENT_VALUE_COLOR_KEY = "RecentValueColorKey";
        public const string S_RED_COLOR_KEY = "RedColorKey";
        public const string S_QUESTIONNAIRE_PROGRESS_DARK_COLOR_KEY = "QuestionnaireProgressDarkColorKey";
        public const string S_QUESTIONNAIRE_PROGRESS_LIGHT_COLOR_KEY = "QuestionnaireProgressLightColorKey";
        public const string S_INACTIVE_TAB_FONT_COLOR_KEY = "InactiveTabFontColorKey";
        public const string S_TASK_LIST_SEPARATOR_COLOR_KEY = "TaskListSeparatorColorKey";
        public const string S_ATTACHMENT_SUPPORTED_TYPE_KEY = "AttachmentSupportedType";
        /// <summary>
        /// The values of this constant and of the ADD_DATA, PROFILE and RESULT tabbed-page
        /// constants end in spaces, one space each except two for PROFILE.
        /// S_TABBED_PAGE_MESSAGE_TARGET_KEY has none. The spaces are part of each string, so an
        /// exact comparison or dictionary lookup matches only text with the same trailing spaces,
        /// and trimming either side changes the result.
        /// </summary>
        public const string S_TABBED_PAGE_DASHBORD_TARGET_KEY = "TabbedPageDashboardTitleKey ";
        public const string S_TABBED_PAGE_MESSAGE_TARGET_KEY = "TabbedPageMessageTitleKey";
        public const string S_TABBED_PAGE_ADD_DATA_TARGET_KEY = "TabbedPageAddDataTitleKey ";
        public const string S_TABBED_PAGE_PROFILE_TARGET_KEY = "TabbedPageProfileTitleKey  ";
        public const string S_TABBED_PAGE_RESULT_TARGET_KEY = "TabbedPageResultTitleKey ";
        public const string S_STEP_COUNTER_INITIAL_SYNC_NUMBER_OF_DAYS_KEY = "StepCounterInitialSyncNumberOfDays";
        public const string S_HEART_RATE_DATA_INITIAL_SYNC_NUMBER_OF_DAYS_KEY = "HeartRateDataInitialSyncNumberOfDays";
        public const string S_NETWORK_POLL_INTERVAL_KEY = "NetworkPollIntervalKey";
        public const string S_PROFILE_PIC_SIZE_KEY = "ProfilePicSizeKey";
        public const string S_PROFILE_PIC_HEIGHT_FOR_ADD_MESSAGE_KEY = "ProfilePicHeightForAddMessageKey";
        /// <summary>
        /// These default values (BPSystolicDefault through HeartRateDefault) end in "Default" with
        /// no "Key" suffix. EndsWith("Default") matches all eight and not
        /// DefaultMeasurementValueKey, which puts "Default" first.
        /// </summary>
        public const string S_BP_SYSTOLIC_DEFAULT_KEY = "BPSystolicDefault";
        public const string S_BP_DIASTOLIC_DEFAULT_KEY = "BPDiastolicDefault";
        public const string S_WEIGHT_DEFAULT_KEY = "WeightDefault";
        public const string S_HBA1C_DEFAULT_KEY = "HBA1CDefault";
        public const string S_GLUCOSE_DEFAULT_KEY = "GlucoseDefault";
        public const string S_LENGTH_DEFAULT_KEY = "LengthDefault";
        public const string S_STEPS_DEFAULT_KEY = "StepsDefault";
        public const string S_HEART_RATE_DEFAULT_KEY = "HeartRateDefault";
        public const string S_ADD_OBSERVATION_NO_OF_DAYS_KEY = "AddObservatioNoOfDaysKey";
        public const string S_DEFAULT_MEASUREMENT_VALUE_KEY = "DefaultMeasurementValueKey";
        public const string S_PHONE_NUMBER_ENTRY_MASK = "PhoneNumberEntryMaskKey";
        public const string S_PHONE_NUMBER_MASKING_GROUP = "PhoneNumberMaskingGroup";
        public const string S_DEVICE_SCAN_TIMEOUT_DURATION_KEY_KEY = "DeviceScanTimeoutDurationKey";
        /// <summary>
        /// Although the names end in GROUP, these two values end in "StyleKey", like the
        /// styling-region values. A suffix test on "StyleKey" picks them up together with that
        /// region.
        /// </summary>
        public const string S_DEFAULT_SWITCH_STYLE_KEY_GROUP = "DefaultSwitchStyleKey";
        public const string S_CONSENT_SWITCH_STYLE_KEY_GROUP = "ConsentSwitchStyleKey";
        public const string S_SEARCH_BAR_THEME_STYLE_KEY = "SearchBarStyleKey";
        public const string S_ATTACHMENT_DATE_FORMAT_KEY = "AttachmentDateFormatKey";
        /// <summary>
        /// Compare with S_ALLOWED_FILE_TYPES_GROUP: this value has no "s" after "Type". The two
        /// strings are unequal, so each constant reaches a different entry.
        /// </summary>
        public const string S_ALLOWED_FILE_TYPE_GROUP = "AllowedFileTypeGroup";
        /// <summary>
        /// Both appointment values spell "TimeOut" with a capital O, while the HTTP, device-sync
        /// and device-scan timeout values use "Timeout". A case-sensitive search for "Timeout"
        /// therefore misses these two.
        /// </summary>
        public const string S_APPOINTMENT_DEFAULT_TIMEOUT_KEY = "AppointmentDefaultTimeOut";
        public const string S_APPOINTMENT_SNOOZE_TIMEOUT_KEY = "AppointmentSnoozeTimeOut";
    }
}
