namespace TalmeDor.UK.Utilities
{
    public class ResourceConstants
    {
        #region "Resource Constants"

        /// <summary>
        /// Sample controls group
        /// </summary>
        public const string R_SAMPLE_CONTROLS_GROUP = "SampleControlsGroup";

        /// <summary>
        /// Gender Resource fil name
        /// </summary>
        public const string R_GENDER_GROUP = "GenderGroup";
        /// <summary>
        /// Dynamic Page Group 
        /// </summary>
        public const string R_DYNAMIC_PAGE_GROUP = "DynamicPageGroup";

        /// <summary>
        /// Common App Group
        /// </summary>
        public const string R_COMMON_GROUP = "CommonGroup";

        /// <summary>
        /// Language selection group name
        /// </summary>
        public const string R_LANGUAGE_SELECTION_GROUP = "LanguageSelectionGroup";

        /// <summary>
        /// Forgot Password Name Group
        /// </summary>
        public const string R_FORGOT_PASSWORD_GROUP = "ForgotPasswordGroup";

        /// <summary>
        /// Login Group Name.
        /// </summary>
        public const string R_LOGIN_GROUP = "LoginGroup";

        /// <summary>
        /// Menu Group Name.
        /// </summary>
        public const string R_MENU_GROUP = "MenuGroup";

        /// <summary>
        /// Messages Group
        /// </summary>
        public const string R_MESSAGES_GROUP = "MessagesGroup";

        /// <summary>
        /// New Password Group
        /// </summary>
        public const string R_NEW_PASSWORD_GROUP = "NewPasswordGroup";

        /// <summary>
        /// Set NewPassword Group
        /// </summary>
        public const string R_SET_NEWPASSWORD_GROUP = "SetNewPasswordGroup";

        /// <summary>
        /// Resource File name for List Students Page
        /// </summary>
        public const string R_STUDENTLIST_GROUP = "StudentListGroup";

        /// <summary>
        /// Resource File Name for students
        /// </summary>
        public const string R_STUDENTS_GROUP = "StudentsGroup";

        /// <summary>
        /// UpdateApp Group
        /// </summary>
        public const string R_UPDATEAPP_GROUP = "UpdateAppGroup";

        /// <summary>
        /// ReStart App Group
        /// </summary>
        public const string R_RESTARTAPP_GROUP = "RestartAppGroup";

        /// <summary>
        /// Tasks Group
        /// </summary>
        public const string R_TASKS_GROUP = "TasksGroup";

        /// <summary>
        /// Lab Results Group
        /// </summary>
        public const string R_LABRESULTS_GROUP = "LabResultsGroup";

        /// <summary>
        /// Profile Group
        /// </summary>
        public const string R_PROFILE_GROUP = "ProfileGroup";

        /// <summary>
        /// BaseKeyPad Group
        /// </summary>
        public const string R_BASEKEYPAD_GROUP = "BaseKeyPadGroup";

        /// <summary>
        /// Tabbed Group
        /// </summary>
        public const string R_TABBED_GROUP = "TabbedPageGroup";

        /// <summary>
        /// No Network Group
        /// </summary>
        public const string R_NO_NETWORK_GROUP = "NoNetworkGroup";

        /// <summary>
        /// R_QUESTIONNAIRE_GROUP
        /// </summary>
        public const string R_QUESTIONNAIRE_GROUP = "QuestionnaireGroup";

        /// <summary>
        /// R_QUESTIONNAIRE_DONE_PAGE_GROUP
        /// </summary>
        public const string R_QUESTIONNAIRE_DONE_PAGE_GROUP = "QuestionnaireDonePageGroup";

        /// <summary>
        /// R_EDUCATION_CONTENT_PAGE_GROUP
        /// </summary>
        public const string R_EDUCATION_CONTENT_PAGE_GROUP = "EducationContentPageGroup";

        /// <summary>
        /// R_EDUCATION_CATEGORY_GROUP
        /// </summary>
        public const string R_EDUCATION_CATEGORY_GROUP = "EducationCategoryGroup";

        /// <summary>
        /// R_SHOW_EXPLANATION_PAGE_GROUP
        /// </summary>
        public const string R_SHOW_EXPLANATION_PAGE_GROUP = "ShowExplanationPageGroup";

        /// <summary>
        /// R_APPOINTMENT_TYPES_GROUP
        /// </summary>
        public const string R_APPOINTMENT_TYPES_GROUP = "AppointmentTypesGroup";

        /// <summary>
        /// R_INFORMED_CONSENT_GROUP
        /// </summary>
        public const string R_INFORMED_CONSENT_GROUP = "InformedConsentGroup";

        /// <summary>
        /// R_PRIVACY_POLICY_GROUP
        /// </summary>
        public const string R_PRIVACY_POLICY_GROUP = "PrivacyPolicyGroup";

        /// <summary>
        /// R_STORE_DATA_GROUP
        /// </summary>
        public const string R_STORE_DATA_GROUP = "StoreDataGroup";

        /// <summary>
        /// R_TERMS_OF_USE_GROUP
        /// </summary>
        public const string R_TERMS_OF_USE_GROUP = "TermsOfUseGroup";

        /// <summary>
        /// R_VIDEO_CONSULT_PAGE_GROUP
        /// </summary>
        public const string R_VIDEO_CONSULT_PAGE_GROUP = "VideoConsultPageGroup";

        /// <summary>
        /// R_NOTIFICATION_SETTINGS_GROUP
        /// </summary>
        public const string R_NOTIFICATION_SETTINGS_GROUP = "NotificationSettingsGroup";

        /// <summary>
        /// R_QUESTIONNAIRESTATUSPAGE
        /// </summary>
        public const string R_QUESTIONNAIRE_STATUS_PAGE_GROUP = "QuestionnaireStatusPageGroup";

        /// <summary>
        /// R_TASKLISTPAGE
        /// </summary>
        public const string R_TASK_LIST_PAGE_GROUP = "TaskListPageGroup";

        /// <summary>
        /// R_ADD_MEDICATION_GROUP
        /// </summary>
        public const string R_ADD_MEDICATION_GROUP = "AddMedicationGroup";

        /// <summary>
        /// R_MEDICATION_GROUP
        /// </summary>
        public const string R_MEDICATION_GROUP = "MedicationGroup";

        /// <summary>
        /// R_MEDICATION_MENU_GROUP
        /// </summary>
        public const string R_MEDICATION_MENU_GROUP = "MedicationMenuGroup";

        /// <summary>
        /// R_UNKNOWN_CERTIFICATE_GROUP
        /// </summary>
        public const string R_UNKNOWN_CERTIFICATE_GROUP = "UnknownCertificateGroup";

        /// <summary>
        /// R_ACCOUNT_INFO_GROUP
        /// </summary>
        public const string R_ACCOUNT_INFO_GROUP = "AccountInfoGroup";

        /// <summary>
        /// R_HEALTH_KIT_RECONNECT_GROUP
        /// </summary>
        public const string R_HEALTH_KIT_RECONNECT_GROUP = "HealthKitReconnectGroup";

        /// <summary>
        /// R_MEDICATION_UNITS_GROUP
        /// </summary>
        public const string R_MEDICATION_UNITS_GROUP = "MedicationUnitsGroup";

        /// <summary>
        /// R_TIME_UNIT_GROUP
        /// </summary>
        public const string R_TIME_UNIT_GROUP = "TimeUnitGroup";

        /// <summary>
        /// R_CARE_NETWORKS_GROUP
        /// </summary>
        public const string R_CARE_NETWORKS_GROUP = "CareNetworksGroup";

        /// <summary>
        /// R_ADD_FILES_GROUP
        /// </summary>
        public const string R_ADD_FILES_GROUP = "AddFilesGroup";

        /// <summary>
        /// R_SUPPORTED_DEVICE_TYPES_GROUP
        /// </summary>
        public const string R_SUPPORTED_DEVICE_TYPES_GROUP = "SupportedDeviceTypesGroup";


        /// <summary>
        /// R_DASHBOARD_MENU_GROUP
        /// </summary>
        public const string R_DASHBOARD_MENU_GROUP = "DashboardMenuGroup";

        /// <summary>
        /// R_TASK_MENU_GROUP
        /// </summary>
        public const string R_TASK_MENU_GROUP = "TaskMenuGroup";

        /// <summary>
        /// R_ADD_OBSERVATION_MENU_GROUP
        /// </summary>
        public const string R_ADD_OBSERVATION_MENU_GROUP = "AddObservationMenuGroup";

        /// <summary>
        /// R_MESSAGE_MENU_GROUP
        /// </summary>
        public const string R_MESSAGE_MENU_GROUP = "MessageMenuGroup";

        /// <summary>
        /// R_SHOW_MORE_MENU_GROUP
        /// </summary>
        public const string R_SHOW_MORE_MENU_GROUP = "ShowMoreMenuGroup";

        /// <summary>
        /// R_RESULTS_MENU_GROUP
        /// </summary>
        public const string R_RESULTS_MENU_GROUP = "ResultsMenuGroup";

        /// <summary>
        /// R_PROFILE_MENU_GROUP
        /// </summary>
        public const string R_PROFILE_MENU_GROUP = "ProfileMenuGroup";

        /// <summary>
        /// R_CHANGE_LANGUAGE_MENU_GROUP
        /// </summary>
        public const string R_CHANGE_LANGUAGE_MENU_GROUP = "ChangeLanguageMenuGroup";

        /// <summary>
        /// R_MASTER_MENU_GROUP
        /// </summary>
        public const string R_MASTER_MENU_GROUP = "MasterMenuGroup";

        /// <summary>
        /// R_APPOINTMENTS_MENU_GROUP
        /// </summary>
        public const string R_APPOINTMENTS_MENU_GROUP = "AppointmentsMenuGroup";

        /// <summary>
        /// R_RESULT_PAGE_MENU_GROUP
        /// </summary>
        public const string R_RESULT_PAGE_MENU_GROUP = "ResultPageMenuGroup";

        /// <summary>
        /// R_CHATS_MENU_GROUP
        /// </summary>
        public const string R_CHATS_MENU_GROUP = "ChatsMenuGroup";

        /// <summary>
        /// R_ABOUT_US_PAGE_GROUP
        /// </summary>
        public const string R_ABOUT_US_PAGE_GROUP = "AboutUsPage";

        /// <summary>
        /// R_ABOUT_MENU_GROUP
        /// </summary>
        public const string R_ABOUT_MENU_GROUP = "AboutMenuGroup";

        /// <summary>
        /// R_LICENSE_MENU_GROUP
        /// </summary>
        public const string R_LICENSE_MENU_GROUP = "LicenseMenuGroup";

        /// <summary>
        /// R_PRIVACY_POLICY_MENU_GROUP
        /// </summary>
        public const string R_PRIVACY_POLICY_MENU_GROUP = "PrivacyPolicyMenuGroup";

        /// <summary>
        /// R_CARE_NETWORKS_MENU_GROUP
        /// </summary>
        public const string R_CARE_NETWORKS_MENU_GROUP = "CareNetworksMenuGroup";

        /// <summary>
        /// R_FILE_MENU_GROUP
        /// </summary>
        public const string R_FILE_MENU_GROUP = "FilesMenuGroup";

        /// <summary>
        /// R_IS_12_HOURS_FORMAT_KEY
        /// </summary>
        public const string R_IS_12_HOURS_FORMAT_KEY = "Is12HourFormatKey";

        /// <summary>
        /// R_12_HR_TIME_FORMAT_KEY
        /// </summary>
        public const string R_12_HR_TIME_FORMAT_KEY = "12HrTimeFormatKey";

        /// <summary>
        /// R_24_HR_TIME_FORMAT_KEY
        /// </summary>
        public const string R_24_HR_TIME_FORMAT_KEY = "24HrTimeFormatKey";

        /// <summary>
        /// R_DATE_TIME_FORMAT_KEY
        /// </summary>
        public const string R_DATE_TIME_FORMAT_KEY = "DateTimeFormatKey";


        /// <summary>
        /// R_ADD_HBA1C_GROUP
        /// </summary>
        public const string R_ADD_HBA1C_GROUP = "AddHBA1CGroup";

        /// <summary>
        /// R_ADD_BLOODPRESSURE_GROUP
        /// </summary>
        public const string R_ADD_BLOODPRESSURE_GROUP = "AddBloodPressureGroup";

        /// <summary>
        /// R_ADD_WEIGHT_GROUP
        /// </summary>
        public const string R_ADD_WEIGHT_GROUP = "AddWeightGroup";

        /// <summary>
        /// R_ADD_GLUCOSE_GROUP
        /// </summary>
        public const string R_ADD_GLUCOSE_GROUP = "AddGlucoseGroup";

        /// <summary>
        /// R_GLUCOSE_TYPE_LIST_GROUP
        /// </summary>
        public const string R_GLUCOSE_TYPE_LIST_GROUP = "GlucoseTypeListGroup";

        /// <summary>
        /// R_ADD_STEPS_GROUP
        /// </summary>
        public const string R_ADD_STEPS_GROUP = "AddStepsGroup";

        /// <summary>
        /// R_ADD_HEART_RATE_GROUP
        /// </summary>
        public const string R_ADD_HEART_RATE_GROUP = "AddHeartRateGroup";

        /// <summary>
        /// R_TITLE_NAME_KEY
        /// </summary>
        public const string R_TITLE_NAME_KEY = "TitleNameKey";

        /// <summary>
        /// R_MEASUREMENT_NAME_HEADER_KEY
        /// </summary>
        public const string R_MEASUREMENT_NAME_HEADER_KEY = "MeasurementNameHeaderKey";

        /// <summary>
        /// R_DATE_AND_TIME_TEXT_KEY
        /// </summary>
        public const string R_DATE_AND_TIME_TEXT_KEY = "DateAndTimeTextKey";

        /// <summary>
        /// R_NOTES_HEADER_TEXT_KEY
        /// </summary>
        public const string R_NOTES_HEADER_TEXT_KEY = "NotesHeaderTextKey";

        /// <summary>
        /// R_SAVE_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_SAVE_BUTTON_TEXT_KEY = "SaveButtonTextKey";

        /// <summary>
        /// R_CANCEL_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_CANCEL_BUTTON_TEXT_KEY = "CancelButtonTextKey";

        /// <summary>
        /// R_GLUCOSE_TYPE_HEADER_LABEL_KEY
        /// </summary>
        public const string R_GLUCOSE_TYPE_HEADER_LABEL_KEY = "GlucoseTypeHeaderLabelKey";

        /// <summary>
        /// R_ADD_BLOODPRESSURE_PAGE_GROUP
        /// </summary>
        public const string R_ADD_BLOODPRESSURE_PAGE_GROUP = "AddBloodPressureGroup";

        /// <summary>
        /// R_ADD_GLUCOSE_PAGE_GROUP
        /// </summary>
        public const string R_ADD_GLUCOSE_PAGE_GROUP = "AddGlucoseGroup";

        /// <summary>
        /// R_OBSERVATION_GROUP
        /// </summary>
        public const string R_OBSERVATION_GROUP = "observationGroup";

        /// <summary>
        /// R_USER_REGISTRATION_GROUP
        /// </summary>
        public const string R_USER_REGISTRATION_GROUP = "UserRegistrationGroup";

        /// <summary>
        /// R_SETPASSCODE_CONFIRMPINCODE_TEXT_KEY
        /// </summary>
        public const string R_SETPASSCODE_CONFIRMPINCODE_TEXT_KEY = "SetPasscodeConfirmPinCodeTextKey";
        /// <summary>
        /// R_SETPASSCODE_DETAIL_TEXT_KEY
        /// </summary>
        public const string R_SETPASSCODE_DETAIL_TEXT_KEY = "SetPasscodeDetailTextKey";

        /// <summary>
        /// R_SETPASSCODE_MISMATCH_ERROR_TEXT_KEY
        /// </summary>
        public const string R_SETPASSCODE_MISMATCH_ERROR_TEXT_KEY = "SetPasscodeMismatchErrorTextKey";

        /// <summary>
        /// R_PASSCODE_INCORRECT_CODEMESSAGE_KEY
        /// </summary>
        public const string R_PASSCODE_INCORRECT_CODEMESSAGE_KEY = "PasscodeIncorrectCodemessageKey";

        /// <summary>
        /// R_WRONG_PINCODE_ATTEMPT_KEY
        /// </summary>
        public const string R_WRONG_PINCODE_ATTEMPT_KEY = "WrongPincodeAttemptKey";

        /// <summary>
        /// R_PASSCODE_LOGIN_ACTION_DETAIL_TEXT_KEY
        /// </summary>
        public const string R_PASSCODE_LOGIN_ACTION_DETAIL_TEXT_KEY = "PasscodeLoginActionDetailTextKey";

        /// <summary>
        /// R_PASSCODE_LOGIN_ACTION_INSTRUCTION_TEXT_KEY
        /// </summary>
        public const string R_PASSCODE_LOGIN_ACTION_INSTRUCTION_TEXT_KEY = "PasscodeLoginActionInstructionTextKey";

        /// <summary>
        /// R_SMSCONFIRMATIONPAGE_ACTION_TEXTLINEONE_KEY
        /// </summary>
        public const string R_SMSCONFIRMATIONPAGE_ACTION_TEXTLINEONE_KEY = "SmsConfirmationPageActionTextLineOneKey";

        /// <summary>
        /// R_SMSCONFIRMATION_ACTION_INSTRUCTION_PAGE_KEY
        /// </summary>
        public const string R_SMSCONFIRMATION_ACTION_INSTRUCTION_PAGE_KEY = "SmsConfirmationActionInstructionPageKey";

        /// <summary>
        /// R_SMSCONFIRMATION_THREE_TIMES_INCORRECT_CODE_MESSAGE_KEY
        /// </summary>
        public const string R_SMSCONFIRMATION_THREE_TIMES_INCORRECT_CODE_MESSAGE_KEY = "SmsConfirmationThreeTimesIncorrectCodeMessageKey";

        /// <summary>
        /// R_VERIFY_FINGERPRINTS_MESSAGE_KEY
        /// </summary>
        public const string R_VERIFY_FINGERPRINTS_MESSAGE_KEY = "VerifyFingerprintsMessageKey";

        /// <summary>
        /// R_VERIFY_FINGERPRINTS_MESSAGE_BODY_KEY
        /// </summary>
        public const string R_VERIFY_FINGERPRINTS_MESSAGE_BODY_KEY = "VerifyFingerprintsMessageBodyKey";
        /// <summary>
        /// R_VERIFY_FINGERPRINTS_MESSAGE_BODY_FACE_KEY
        /// </summary>
        public const string R_VERIFY_FINGERPRINTS_MESSAGE_BODY_FACE_KEY = "VerifyFingerprintsMessageBodyFaceKey";

        /// <summary>
        /// R_VERIFY_FINGERPRINTS_MESSAGE_BODY_FINGER_KEY
        /// </summary>
        public const string R_VERIFY_FINGERPRINTS_MESSAGE_BODY_FINGER_KEY = "VerifyFingerprintsMessageBodyFingerKey";

        /// <summary>
        /// R_FINGERPRINTAUTHENTICATIONRESULTFAILED_STATUS_KEY
        /// </summary>
        public const string R_FINGERPRINT_AUTHENTICATION_RESULT_FAILED_STATUS_KEY = "FingerprintAuthenticationResultFailedStatusKey";

        /// <summary>
        /// R_FINGERPRINTAUTHENTICATIONRESULTTOOMANYATTEMPTS_STATUS_KEY
        /// </summary>
        public const string R_FINGERPRINT_AUTHENTICATION_RESULT_TOOMANYATTEMPTS_STATUS_KEY = "FingerprintAuthenticationResultTooManyAttemptsStatusKey";

        /// <summary>
        /// R_FINGERPRINTAUTHENTICATIONRESULTNOTAVAILABLE_STATUS_KEY
        /// </summary>
        public const string R_FINGERPRINT_AUTHENTICATION_RESULT_NOTAVAILABLE_STATUS_KEY = "FingerprintAuthenticationResultNotAvailableStatusKey";

        /// <summary>
        /// R_RESEND_SMS_CODE_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_RESEND_SMS_CODE_BUTTON_TEXT_KEY = "ResendSmsCodeButtonTextKey";

        /// <summary>
        /// R_DEFAULT_RESEND_SMS_CODE_ERROR_MESSAGE_KEY
        /// </summary>
        public const string R_DEFAULT_RESEND_SMS_CODE_ERROR_MESSAGE_KEY = "ResendSMSCodeErrorMessageKey";

        /// <summary>
        /// R_SIGN_IN_WITH_FACEID_MESSAGE_KEY
        /// </summary>
        public const string R_SIGN_IN_WITH_FACEID_MESSAGE_KEY = "SigninWithFaceIDMessageKey";

        /// <summary>
        /// R_SIGN_IN_WITH_FINGERPRINT_MESSAGE_KEY
        /// </summary>
        public const string R_SIGN_IN_WITH_FINGERPRINT_MESSAGE_KEY = "SigninWithFingerPrintMessageKey";

        /// <summary>
        /// R_SIGN_IN_WITH_OTHER_OPTION_MESSAGE_KEY
        /// </summary>
        public const string R_SIGN_IN_WITH_OTHER_OPTION_MESSAGE_KEY = "SigninWithOtherOptionMessageKey";

        /// <summary>
        /// R_FILL_SMS_CODE_TEXT_KEY
        /// </summary>
        public const string R_FILL_SMS_CODE_TEXT_KEY = "FillSMSCodeTextKey";

        /// <summary>
        /// R_ALERT_PAGE_TARGET_NOT_IMPLEMENTED_KEY
        /// </summary>
        public const string R_ALERT_PAGE_TARGET_NOT_IMPLEMENTED_KEY = "AlertPageTargetNotImplementedKey";

        /// <summary>
        /// R_ALERT_TITLE_KEY
        /// </summary>
        public const string R_ALERT_TITLE_KEY = "AlertTitleKey";

        /// <summary>
        /// R_ALERT_OK_KEY
        /// </summary>
        public const string R_ALERT_OK_KEY = "AlertOkKey";

        /// <summary>
        /// R_ALERT_CANCEL_KEY
        /// </summary>
        public const string R_ALERT_CANCEL_KEY = "AlertCancelKey";

        /// <summary>
        /// R_NOINTERNET_CONECTIVITY_KEY
        /// </summary>
        public const string R_NOINTERNET_CONECTIVITY_KEY = "NoInternetConectivityKey";

        /// <summary>
        /// R_UPDATE_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_UPDATE_BUTTON_TEXT_KEY = "UpdateButtonTextKey";


        /// <summary>
        /// R_NO_SUCH_RECORDS_EXIST_KEY
        /// </summary>
        public const string R_NO_SUCH_RECORDS_EXIST_KEY = "NoSuchRecordsExistKey";

        /// <summary>
        /// R_DEFAULT_DATABASE_ERROR_KEY
        /// </summary>
        public const string R_DEFAULT_DATABASE_ERROR_KEY = "DefaultDatabaseErrorKey";

        /// <summary>
        /// R_DUPLICATE_DATA_ERROR_KEY
        /// </summary>
        public const string R_DUPLICATE_DATA_ERROR_KEY = "DuplicateDataErrorKey";

        /// <summary>
        /// R_ERROR_WHILE_SAVING_DATA_KEY
        /// </summary>
        public const string R_ERROR_WHILE_SAVING_DATA_KEY = "ErrorWhileSavingDataKey";

        /// <summary>
        /// R_DATA_SAVED_SUCCESS_MESSAGE_KEY
        /// </summary>
        public const string R_DATA_SAVED_SUCCESS_MESSAGE_KEY = "DataSavedSuccessMessageKey";

        /// <summary>
        /// R_CANCEL_OPERATION_MESSAGE_KEY
        /// </summary>
        public const string R_CANCEL_OPERATION_MESSAGE_KEY = "CancelOperationMessageKey";

        /// <summary>
        /// R_NODATA_FROM_SERVICE_KEY
        /// </summary>
        public const string R_NODATA_FROM_SERVICE_KEY = "NoDataFromServiceKey";

        /// <summary>
        /// R_BASEKEYPAD_DELETE_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_BASEKEYPAD_DELETE_BUTTON_TEXT_KEY = "BaseKeypadDeleteButtonTextKey";

        /// <summary>
        /// R_SET_PASSWORD_KEY
        /// </summary>
        public const string R_SET_PASSWORD_KEY = "SetPasswordKey";

        /// <summary>
        /// R_SAME_AS_OLD_PASSWORD_KEY
        /// </summary>
        public const string R_SAME_AS_OLD_PASSWORD_KEY = "SameAsOldPasswordKey";

        /// <summary>
        /// R_INVALID_CREDENTIAL_KEY
        /// </summary>
        public const string R_INVALID_CREDENTIAL_KEY = "InvalidCredentialKey";

        /// <summary>
        /// R_DOTSEPRATER_KEY
        /// </summary>
        public const string R_DOTSEPRATER_KEY = "DotSeprater";

        /// <summary>
        /// R_COMMASEPRATER_KEY
        /// </summary>
        public const string R_COMMASEPRATER_KEY = "CommaSeprater";

        /// <summary>
        /// R_NO_RECORD_MESSAGE_KEY
        /// </summary>
        public const string R_NO_RECORD_MESSAGE_KEY = "NoRecordMessageKey";

        /// <summary>
        /// R_ERROR_WHILE_RETRIVING_RECORDS_KEY
        /// </summary>
        public const string R_ERROR_WHILE_RETRIVING_RECORDS_KEY = "ErrorWhileRetrvingRecordsKey";

        /// <summary>
        /// R_ERROR_WHILE_DELETING_RECORD_KEY
        /// </summary>
        public const string R_ERROR_WHILE_DELETING_RECORD_KEY = "ErrorWhileDeletingRecordKey";

        /// <summary>
        /// R_USER_NOT_FOUND_ERROR_MESSAGE_KEY
        /// </summary>
        public const string R_USER_NOT_FOUND_ERROR_MESSAGE_KEY = "UserNotFoundErrorMessageKey";


        /// <summary>
        /// R_NO_MOBILE_SUPPORT_TEXT_KEY
        /// </summary>
        public const string R_NO_MOBILE_SUPPORT_TEXT_KEY = "NoMobileSupportTextKey";

        /// <summary>
        /// R_EMPTY_TEXT_KEY
        /// </summary>
        public const string R_EMPTY_TEXT_KEY = "EmptyTextKey";

        /// <summary>
        /// R_UNSAFE_LOGOUT_CONFIRMATION_KEY
        /// </summary>
        public const string R_UNSAFE_LOGOUT_CONFIRMATION_KEY = "UnsafeLogoutConfirmationKey";

        /// <summary>
        /// R_RANGE_ERROR_MESSAGE_KEY
        /// </summary>
        public const string R_RANGE_ERROR_MESSAGE_KEY = "RangeErrorMessageKey";

        /// <summary>
        /// R_STEPS_LABEL_KEY
        /// </summary>
        public const string R_STEPS_LABEL_KEY = "StepsLabelKey";

        /// <summary>
        /// R_PREVIOUS_DAY_KEY
        /// </summary>
        public const string R_PREVIOUS_DAY_KEY = "PreviousDayKey";


        /// <summary>
        /// R_DELETE_CONFIRMATION_TEXT_KEY
        /// </summary>
        public const string R_DELETE_CONFIRMATION_TEXT_KEY = "DeleteConfirmationTextKey";

        /// <summary>
        /// R_DELETE_ITEM_LABEL_TEXT_KEY
        /// </summary>
        public const string R_DELETE_ITEM_LABEL_TEXT_KEY = "DeleteItemLabelTextKey";

        /// <summary>
        /// R_DASHBOARD_PAGE_NORECORD_MESSAGE_KEY
        /// </summary>
        public const string R_DASHBOARD_PAGE_NORECORD_MESSAGE_KEY = "NoRecordMessageKey";

        /// <summary>
        /// R_DASHBOARD_PAGE_BP_HEADING_KEY
        /// </summary>
        public const string R_DASHBOARD_PAGE_BP_HEADING_KEY = "BpHeadingKey";

        /// <summary>
        /// R_DASHBOARD_PAGE_WEIGHT_HEADING_KEY
        /// </summary>
        public const string R_DASHBOARD_PAGE_WEIGHT_HEADING_KEY = "WeightHeadingKey";

        /// <summary>
        /// R_DASHBOARD_PAGE_GLUCOSE_HEADING_KEY
        /// </summary>
        public const string R_DASHBOARD_PAGE_GLUCOSE_HEADING_KEY = "GlucoseHeadingKey";


        /// <summary>
        /// R_DASHBOARD_PAGE_STEPS_HEADING_KEY
        /// </summary>
        public const string R_DASHBOARD_PAGE_STEPS_HEADING_KEY = "StepsHeadingKey";

        /// <summary>
        /// R_DASHBOARD_PAGE_HBA1C_HEADING_KEY
        /// </summary>
        public const string R_DASHBOARD_PAGE_HBA1C_HEADING_KEY = "HBA1CHeadingKey";

        /// <summary>
        /// R_CHANGE_LANGUAGE_TEXT_KEY
        /// </summary>
        public const string R_CHANGE_LANGUAGE_TEXT_KEY = "ChangeLanguageTextKey";

        /// <summary>
        /// R_FORGOTPASSWORD_USERNAME_PLACEHOLDER_KEY
        /// </summary>
        public const string R_FORGOTPASSWORD_USERNAME_PLACEHOLDER_KEY = "ForgotPasswordUsernamePlaceholderKey";

        /// <summary>
        /// R_FORGOTPASSWORD_EMAIL_PLACEHOLDER_KEY
        /// </summary>
        public const string R_FORGOTPASSWORD_EMAIL_PLACEHOLDER_KEY = "ForgotPasswordEmailPlaceholderKey";

        /// <summary>
        /// R_FORGOTPASSWORD_REQUEST_BUTTON_KEY
        /// </summary>
        public const string R_FORGOTPASSWORD_REQUEST_BUTTON_KEY = "ForgotPasswordRequestButtonKey";

        /// <summary>
        /// R_FORGOTPASSWORD_INSTRUCTION_LABEL_KEY
        /// </summary>
        public const string R_FORGOTPASSWORD_INSTRUCTION_LABEL_KEY = "ForgotPasswordInstructionLabelKey";

        /// <summary>
        /// R_INVALID_EMAIL_MESSAGE_KEY
        /// </summary>
        public const string R_INVALID_EMAIL_MESSAGE_KEY = "InvalidEmailMessageKey";

        /// <summary>
        /// R_FORGOTPASSWORD_SUCCESSFUL_KEY
        /// </summary>
        public const string R_FORGOTPASSWORD_SUCCESSFUL_KEY = "ForgotPasswordSuccessfulKey";

        /// <summary>
        /// R_UNAUTHORIZED_ERRORMESSAGE_KEY
        /// </summary>
        public const string R_UNAUTHORIZED_ERRORMESSAGE_KEY = "UnauthorizedErrorMessageKey";

        /// <summary>
        /// R_USERNAME_PLACHOLDER_TEXT_KEY
        /// </summary>
        public const string R_USERNAME_PLACHOLDER_TEXT_KEY = "UsernamePlacholderTextKey";

        /// <summary>
        /// R_PASSWORD_PLACHOLDER_TEXT_KEY
        /// </summary>
        public const string R_PASSWORD_PLACHOLDER_TEXT_KEY = "PasswordPlacholderTextKey";

        /// <summary>
        /// R_LOGIN_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_LOGIN_BUTTON_TEXT_KEY = "LoginButtonTextKey";

        /// <summary>
        /// R_FORGOT_PASSWORD_TEXT_KEY
        /// </summary>
        public const string R_FORGOT_PASSWORD_TEXT_KEY = "ForgotPasswordTextKey";

        /// <summary>
        /// R_REGISTER_NEW_USER_TEXT_KEY
        /// </summary>
        public const string R_REGISTER_NEW_USER_TEXT_KEY = "RegisterNewUserTextKey";

        /// <summary>
        /// R_INVALID_USERNAME_KEY
        /// </summary>
        public const string R_INVALID_USERNAME_KEY = "InvalidUserNameKey";

        /// <summary>
        /// R_INVALID_PASSWORD_KEY
        /// </summary>
        public const string R_INVALID_PASSWORD_KEY = "InvalidPasswordKey";

        /// <summary>
        /// R_INVALID_CREDENTIALS_KEY
        /// </summary>
        public const string R_INVALID_CREDENTIALS_KEY = "InvalidCredentialsKey";

        /// <summary>
        /// R_BACK_TO_LOGINPAGE_KEY
        /// </summary>
        public const string R_BACK_TO_LOGINPAGE_KEY = "BackToLoginPageKey";

        /// <summary>
        /// R_INVALID_ENVIRONMENT_KEY
        /// </summary>
        public const string R_INVALID_ENVIRONMENT_KEY = "InvalidEnvironmentKey";

        /// <summary>
        /// R_LOGIN_ATTEMPTS_EXCEEDED_KEY
        /// </summary>
        public const string R_LOGIN_ATTEMPTS_EXCEEDED_KEY = "LoginAttemptsExceededKey";


        /// <summary>
        /// R_DISABLED_LOGIN_HEADER_KEY
        /// </summary>
        public const string R_DISABLED_LOGIN_HEADER_KEY = "DisabledLoginHeaderKey";

        /// <summary>
        /// R_DISABLE_LOGIN_MINUTE_LABEL_KEY
        /// </summary>
        public const string R_DISABLE_LOGIN_MINUTE_LABEL_KEY = "DisableLoginMinuteLabelKey";

        /// <summary>
        /// R_DISABLE_LOGIN_SECOND_LABEL_KEY
        /// </summary>
        public const string R_DISABLE_LOGIN_SECOND_LABEL_KEY = "DisableLoginSecondLabelKey";

        /// <summary>
        /// R_LOGIN_ATTEMT_KEY
        /// </summary>
        public const string R_LOGIN_ATTEMT_KEY = "PasswordAttemptKey";

        /// <summary>
        /// R_TOKEN_EXPIRED_ERROR_MESSAGE_KEY
        /// </summary>
        public const string R_TOKEN_EXPIRED_ERROR_MESSAGE_KEY = "TokenExpiredErrorMessageKey";

        /// <summary>
        /// R_CHAT_DETAILS_PAGE_LOAD_MORE_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_CHAT_DETAILS_PAGE_LOAD_MORE_BUTTON_TEXT_KEY = "LoadMoreButtonTextKey";

        /// <summary>
        /// R_CHAT_DETAILS_PAGE_CONVERSATION_NOT_ALLOWED_MSG_KEY
        /// </summary>
        public const string R_CHAT_DETAILS_PAGE_CONVERSATION_NOT_ALLOWED_MSG_KEY = "ConversationNotAllowedMsgKey";

        /// <summary>
        /// R_CHAT_DETAILS_PAGE_ATTACHMENT_ADD_INSTRUCTION_1_KEY
        /// </summary>
        public const string R_CHAT_DETAILS_PAGE_ATTACHMENT_ADD_INSTRUCTION_1_KEY = "AttachmentAddInstruction1Key";

        /// <summary>
        /// R_CHAT_DETAILS_PAGE_ATTACHMENT_ADD_INSTRUCTION_2_KEY
        /// </summary>
        public const string R_CHAT_DETAILS_PAGE_ATTACHMENT_ADD_INSTRUCTION_2_KEY = "AttachmentAddInstruction2Key";

        /// <summary>
        /// R_CHAT_DETAILS_PAGE_MEDIA_ATTACHMENT_CANCEL_INSTRUCTION_KEY
        /// </summary>
        public const string R_CHAT_DETAILS_PAGE_MEDIA_ATTACHMENT_CANCEL_INSTRUCTION_KEY = "MediaAttachmentCancelInstructionTextKey";


        /// <summary>
        /// R_CHAT_ATTACHEMENT_ERROR_KEY
        /// </summary>
        public const string R_CHAT_ATTACHEMENT_ERROR_KEY = "MessageAttachementErrorKey";

        /// <summary>
        /// R_CHAT_IMAGE_ERROR_KEY
        /// </summary>
        public const string R_CHAT_IMAGE_ERROR_KEY = "MessageImageErrorKey";

        /// <summary>
        /// R_CHAT_DOCUMENT_UPLOAD_TEXT_KEY
        /// </summary>
        public const string R_CHAT_DOCUMENT_UPLOAD_TEXT_KEY = "MessageDocumentUploadTextKey";

        /// <summary>
        /// R_CHAT_NO_RECORDS_FOUND_KEY
        /// </summary>
        public const string R_CHAT_NO_RECORDS_FOUND_KEY = "ChatNoRecordsFoundKey";

        /// <summary>
        /// R_CHAT_INSTRUCTION_TEXT_KEY
        /// </summary>
        public const string R_CHAT_INSTRUCTION_TEXT_KEY = "ChatInstructionTextKey";

        /// <summary>
        /// R_CHAT_NOT_ALLOWED_INSTRUCTION_TEXT_KEY
        /// </summary>
        public const string R_CHAT_NOT_ALLOWED_INSTRUCTION_TEXT_KEY = "ChatNotAllowedInstructionTextKey";

        /// <summary>
        /// R_ATTACHMENT_LABEL_KEY
        /// </summary>
        public const string R_ATTACHMENT_LABEL_KEY = "AttachmentLabelKey";

        /// <summary>
        /// R_NEWPASSWORD_ENTRY_TEXT_KEY
        /// </summary>
        public const string R_NEWPASSWORD_ENTRY_TEXT_KEY = "NewPasswordEntryTextKey";

        /// <summary>
        /// R_OLD_PASSWORD_ENTRY_PLACEHOLDER_KEY
        /// </summary>
        public const string R_OLD_PASSWORD_ENTRY_PLACEHOLDER_KEY = "OldPasswordEntryPlaceholderTextKey";

        /// <summary>
        /// R_CONFIRM_NEWPASSWORD_ENTRY_TEXT_KEY
        /// </summary>
        public const string R_CONFIRM_NEWPASSWORD_ENTRY_TEXT_KEY = "ConfirmNewPasswordEntryTextKey";

        /// <summary>
        /// R_NEWPASSWORD_LOGIN_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_NEWPASSWORD_LOGIN_BUTTON_TEXT_KEY = "NewPasswordLoginButtonTextKey";

        /// <summary>
        /// R_NEWPASSWORD_SUCCESSFULLY_SET_NEWPASSWORD_KEY
        /// </summary>
        public const string R_NEWPASSWORD_SUCCESSFULLY_SET_NEWPASSWORD_KEY = "NewPasswordSuccessfullySetNewPasswordKey";

        /// <summary>
        /// R_NEWPASSWORD_DEFAULT_ERROR_MESSAGE_KEY
        /// </summary>
        public const string R_NEWPASSWORD_DEFAULT_ERROR_MESSAGE_KEY = "NewPasswordDefaultErrorMessageKey";

        /// <summary>
        /// R_NEWPASSWORD_SAMEASOLDPASSWORD_MESSAGE_KEY
        /// </summary>
        public const string R_NEWPASSWORD_SAMEASOLDPASSWORD_MESSAGE_KEY = "NewPasswordSameAsOldPasswordMessageKey";

        /// <summary>
        /// R_NEWPASSWORD_INVALID_CREDENTIALS_KEY
        /// </summary>
        public const string R_NEWPASSWORD_INVALID_CREDENTIALS_KEY = "NewPasswordInvalidCredentialsKey";

        /// <summary>
        /// R_NEWPASSWORD_ALERT_KEY
        /// </summary>
        public const string R_NEWPASSWORD_ALERT_KEY = "NewPasswordAlertKey";

        /// <summary>
        /// R_OLD_PASSWORD_ALERT_KEY
        /// </summary>
        public const string R_OLD_PASSWORD_ALERT_KEY = "OldPasswordAlertKey";

        /// <summary>
        /// R_NEWPASSWORD_CONFIRMATION_ALERT_KEY
        /// </summary>
        public const string R_NEWPASSWORD_CONFIRMATION_ALERT_KEY = "NewPasswordConfirmationAlertKey";

        /// <summary>
        /// R_NEWPASSWORD_AND_CONFIRM_PASSWORD_MISMATCH_ALERT_KEY
        /// </summary>
        public const string R_NEWPASSWORD_AND_CONFIRM_PASSWORD_MISMATCH_ALERT_KEY = "NewPasswordAndConfirmPasswordMismatchAlertKey";

        /// <summary>
        /// R_PASSWORD_MISMATCH_ALERT_KEY
        /// </summary>
        public const string R_PASSWORD_MISMATCH_ALERT_KEY = "PasswordMismatchAlertKey";

        /// <summary>
        /// R_PLEASE_WAIT_KEY
        /// </summary>
        public const string R_PLEASE_WAIT_KEY = "PleaseWaitKey";

        /// <summary>
        /// R_MESSAGEBOX_TITLE_TEXT_KEY
        /// </summary>
        public const string R_MESSAGEBOX_TITLE_TEXT_KEY = "MessageBoxTitleTextKey";

        /// <summary>
        /// R_NEWPASSWORD_TITLE_LABEL_KEY
        /// </summary>
        public const string R_NEWPASSWORD_TITLE_LABEL_KEY = "NewPasswordTitleLabelKey";

        /// <summary>
        /// R_FORGOT_PASSWORD_LABEL_KEY
        /// </summary>
        public const string R_FORGOT_PASSWORD_LABEL_KEY = "ForgotPasswordLabelKey";

        /// <summary>
        /// R_CHANGE_PASSWORD_HEADER_KEY
        /// </summary>
        public const string R_CHANGE_PASSWORD_HEADER_KEY = "ChangePasswordHeaderKey";

        /// <summary>
        /// R_SET_NEW_PASSWORD_LABEL_KEY
        /// </summary>
        public const string R_SET_NEW_PASSWORD_LABEL_KEY = "SetNewPasswordLabelKey";

        /// <summary>
        /// R_PASSWORD_INSTRUCTION_SOURCE_KEY
        /// </summary>
        public const string R_PASSWORD_INSTRUCTION_SOURCE_KEY = "PasswordInstructionSourceKey";

        /// <summary>
        /// R_SET_NEW_PASSWORD_KEY
        /// </summary>
        public const string R_SET_NEW_PASSWORD_KEY = "SetNewPasswordTextKey";

        /// <summary>
        /// R_RESETTOKEN_PLACEHOLDER_KEY
        /// </summary>
        public const string R_RESETTOKEN_PLACEHOLDER_KEY = "ResetTokenPlaceholderKey";

        /// <summary>
        /// R_NEWPASSWORD_TEXT_KEY
        /// </summary>
        public const string R_NEWPASSWORD_TEXT_KEY = "NewPasswordTextKey";

        /// <summary>
        /// R_CONFIRM_NEWPASSWORD_KEY
        /// </summary>
        public const string R_CONFIRM_NEWPASSWORD_KEY = "ConfirmNewPasswordKey";

        /// <summary>
        /// R_SET_NEWPASSWORD_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_SET_NEWPASSWORD_BUTTON_TEXT_KEY = "SetNewPasswordButtonTextKey";


        /// <summary>
        /// R_SECURITY_QUESTION_ANSWER_PLACEHOLDER_KEY
        /// </summary>
        public const string R_SECURITY_QUESTION_ANSWER_PLACEHOLDER_KEY = "SecurityQuestionAnswerPlaceholderKey";


        /// <summary>
        /// R_BLANK_SECURITY_QUESTION_ALERT_MESSAGE_KEY
        /// </summary>
        public const string R_BLANK_SECURITY_QUESTION_ALERT_MESSAGE_KEY = "BlankSecurityQuestionAlertMessageKey";

        /// <summary>
        /// R_BLANK_RESET_TOKEN_ALERT_MESSAGE_KEY
        /// </summary>
        public const string R_BLANK_RESET_TOKEN_ALERT_MESSAGE_KEY = "BlankResetTokenAlertMessageKey";

        /// <summary>
        /// R_BLANK_NEWPASSWORD_ALERT_MESSAGE_KEY
        /// </summary>
        public const string R_BLANK_NEWPASSWORD_ALERT_MESSAGE_KEY = "BlankNewPasswordAlertMessageKey";

        /// <summary>
        /// R_SMSCODE_LENGTH_KEY
        /// </summary>
        public const string R_SMSCODE_LENGTH_KEY = "SmsCodeLengthKey";

        /// <summary>
        /// R_PASSWORD_RESET_FAILED_KEY
        /// </summary>
        public const string R_PASSWORD_RESET_FAILED_KEY = "PasswordResetFailedKey";

        /// <summary>
        /// R_NEW_PASSWORD_INSTRUCTION_LABEL_KEY
        /// </summary>
        public const string R_NEW_PASSWORD_INSTRUCTION_LABEL_KEY = "NewPasswordInstructionLabelKey";

        /// <summary>
        /// R_DEFAULT_ERROR_MESSAGE_KEY
        /// </summary>
        public const string R_DEFAULT_ERROR_MESSAGE_KEY = "DefaultErrorMessageKey";


        /// <summary>
        /// R_STUDENT_FIRSTNAME_PH_KEY
        /// </summary>
        public const string R_STUDENT_FIRSTNAME_PH_KEY = "StudentFirstNamePHKey";

        /// <summary>
        /// R_STUDENT_LASTNAME_PH_KEY
        /// </summary>
        public const string R_STUDENT_LASTNAME_PH_KEY = "StudentLastNamePHKey";

        /// <summary>
        /// R_STUDENT_AGE_PH_KEY
        /// </summary>
        public const string R_STUDENT_AGE_PH_KEY = "StudentAgePHKey";

        /// <summary>
        /// R_FIRSTNAME_ERROR_KEY
        /// </summary>
        public const string R_FIRSTNAME_ERROR_KEY = "FirstNameErrorKey";

        /// <summary>
        /// R_LASTNAME_ERROR_KEY
        /// </summary>
        public const string R_LASTNAME_ERROR_KEY = "LastNameErrorKey";

        /// <summary>
        /// R_AGE_VALUE_ERROR_KEY
        /// </summary>
        public const string R_AGE_VALUE_ERROR_KEY = "AgeValueErrorKey";

        /// <summary>
        /// R_INVALID_AGE_KEY
        /// </summary>
        public const string R_INVALID_AGE_KEY = "InvalidAgeKey";


        /// <summary>
        /// R_INVALID_LASTNAME_KEY
        /// </summary
        public const string R_INVALID_LASTNAME_KEY = "InvalidLastNameKey";

        /// <summary>
        /// R_INVALID_FIRSTNAME_KEY
        /// </summary
        public const string R_INVALID_FIRSTNAME_KEY = "InvalidFirstNameKey";

        /// <summary>
        /// R_CONTEXT_MENU_DELETE_KEY
        /// </summary
        public const string R_CONTEXT_MENU_DELETE_KEY = "ContextDeleteKey";

        /// <summary>
        /// R_CONTEXT_MENU_EDIT_KEY
        /// </summary
        public const string R_CONTEXT_MENU_EDIT_KEY = "ContextEditKey";


        /// <summary>
        /// R_APPSTORE_LINK_TEXT_KEY
        /// </summary
        public const string R_APPSTORE_LINK_TEXT_KEY = "AppstoreLinkTextKey";

        /// <summary>
        /// R_UPDATE_APP_TEXT_MESSAGE_KEY
        /// </summary
        public const string R_UPDATE_APP_TEXT_MESSAGE_KEY = "UpdateAppTextMessageKey";

        /// <summary>
        /// R_UPDATE_NOW_TEXT_KEY
        /// </summary>
        public const string R_UPDATE_NOW_TEXT_KEY = "UpdateNowKey";

        /// <summary>
        /// R_RESTRT_APP_TEXT_KEY
        /// </summary
        public const string R_RESTRT_APP_TEXT_KEY = "RestartAppTextKey";

        /// <summary>
        /// R_RESTRT_APP_TEXT_MESSAGE_KEY
        /// </summary
        public const string R_RESTRT_APP_TEXT_MESSAGE_KEY = "RestartAppTextMessageKey";


        /// <summary>
        /// R_TASKS_PAGE_KEY
        /// </summary>
        public const string R_TASKS_PAGE_KEY = "TasksListPageKey";

        /// <summary>
        /// R_TASKLIST_HEADER_TEXT_KEY
        /// </summary>
        public const string R_TASKLIST_HEADER_TEXT_KEY = "TaskListHeaderText";

        /// <summary>
        /// R_EMPTY_TASK_LIST_TEXT_KEY
        /// </summary>
        public const string R_EMPTY_TASK_LIST_TEXT_KEY = "EmptyTaskListTextKey";

        /// <summary>
        /// R_EMPTY_TASK_LIST_HEADER_TEXT_KEY
        /// </summary>
        public const string R_EMPTY_TASK_LIST_HEADER_TEXT_KEY = "EmptyTaskListHeaderTextKey";

        /// <summary>
        /// R_ERROR_OCCURED_WHILE_RETRIVING_TASK_KEY
        /// </summary>
        public const string R_ERROR_OCCURED_WHILE_RETRIVING_TASK_KEY = "ErrorOccuredWhileRetrivingTaskKey";

        /// <summary>
        /// R_ERROR_TASK_LIST_HEADER_TEXT_KEY
        /// </summary>
        public const string R_ERROR_TASK_LIST_HEADER_TEXT_KEY = "ErrorTaskListHeaderKey";

        /// <summary>
        /// R_WRONG_TASK_CONFIGURATION_KEY
        /// </summary>
        public const string R_WRONG_TASK_CONFIGURATION_KEY = "WrongTaskConfigurationKey";

        /// <summary>
        /// R_NO_TASK_FOUND_LABEL_TEXT_KEY
        /// </summary>
        public const string R_NO_TASK_FOUND_LABEL_TEXT_KEY = "NoTaskFoundLabelTextKey";

        /// <summary>
        /// R_PROFILE_PAGE_CONTACT_TEXT_KEY
        /// </summary>
        public const string R_PROFILE_PAGE_CONTACT_TEXT_KEY = "ProfilePageContactTextKey";

        /// <summary>
        /// R_PROFILE_PAGE_DOB_TEXT_KEY
        /// </summary>
        public const string R_PROFILE_PAGE_DOB_TEXT_KEY = "ProfilePageDobTextKey";

        /// <summary>
        /// R_PROFILE_PAGE_GENDER_TEXT_KEY
        /// </summary>
        public const string R_PROFILE_PAGE_GENDER_TEXT_KEY = "ProfilePageGenderTextKey";

        /// <summary>
        /// R_PROFILE_PAGE_EMAIL_ADDRESS_TEXT_KEY
        /// </summary>
        public const string R_PROFILE_PAGE_EMAIL_ADDRESS_TEXT_KEY = "EmailAddressTextKey";

        /// <summary>
        /// R_PROFILE_PAGE_AGE_TEXT_KEY
        /// </summary>
        public const string R_PROFILE_PAGE_AGE_TEXT_KEY = "AgeTextKey";

        /// <summary>
        /// R_PROFILE_PAGE_HEADER_LABEL_TEXT_KEY
        /// </summary>
        public const string R_PROFILE_PAGE_HEADER_LABEL_TEXT_KEY = "HeaderLabelTextKey";

        /// <summary>
        /// R_PROFILE_PAGE_CHANGE_PASSWORD_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_PROFILE_PAGE_CHANGE_PASSWORD_BUTTON_TEXT_KEY = "ChangePasswordButtonTextKey";

        /// <summary>
        /// R_PROFILE_FIRST_NAME_ERROR_KEY
        /// </summary>
        public const string R_PROFILE_FIRST_NAME_ERROR_KEY = "UserProfileFirstNameErroryKey";

        /// <summary>
        /// R_PROFILE_MIDDLE_NAME_ERROR_KEY
        /// </summary>
        public const string R_PROFILE_MIDDLE_NAME_ERROR_KEY = "UserProfileMiddleNameErroryKey";

        /// <summary>
        /// R_PROFILE_LAST_NAME_ERROR_KEY
        /// </summary>
        public const string R_PROFILE_LAST_NAME_ERROR_KEY = "UserProfileLastNameErroryKey";

        /// <summary>
        /// R_PROFILE_PHONE_NUMBER_ERROR_KEY
        /// </summary>
        public const string R_PROFILE_PHONE_NUMBER_ERROR_KEY = "UserProfilePhoneNumberErroryKey";

        /// <summary>
        /// R_PROFILE_MOBILE_NUMBER_ERROR_KEY
        /// </summary>
        public const string R_PROFILE_MOBILE_NUMBER_ERROR_KEY = "UserProfileMobileNumberErroryKey";

        /// <summary>
        /// R_PROFILE_INVALID_EMAIL_ERROR_KEY
        /// </summary>
        public const string R_PROFILE_INVALID_EMAIL_ERROR_KEY = "UserProfileInvalidEmailErroryKey";

        /// <summary>
        /// R_PROFILE_INVALID_DOB_ERROR_KEY
        /// </summary>
        public const string R_PROFILE_INVALID_DOB_ERROR_KEY = "UserProfileInvalidDOBErroryKey";

        /// <summary>
        /// R_PROFILE_GROUP_REMOVE_PROFILE_PHOTO_TEXT_KEY
        /// </summary>
        public const string R_PROFILE_GROUP_REMOVE_PROFILE_PHOTO_TEXT_KEY = "RemoveProfilePhotoTextKey";

        /// <summary>
        /// R_PROFILE_GROUP_UPLOAD_PROFILE_PHOTO_TEXT_KEY
        /// </summary>
        public const string R_PROFILE_GROUP_UPLOAD_NEW_PROFILE_PHOTO_TEXT_KEY = "UploadNewProfilePhotoTextKey";

        /// <summary>
        /// R_PROFILE_PAGE_FIRST_NAME_TEXT_KEY
        /// </summary>
        public const string R_PROFILE_PAGE_FIRST_NAME_TEXT_KEY = "ProfilePageFirstNameTextKey";

        /// <summary>
        /// R_PROFILE_PAGE_LAST_NAME_TEXT_KEY
        /// </summary>
        public const string R_PROFILE_PAGE_LAST_NAME_TEXT_KEY = "ProfilePageLastNameTextKey";


        /// <summary>
        /// R_PROFILE_PAGE_MIDDLE_NAME_TEXT_KEY
        /// </summary>
        public const string R_PROFILE_PAGE_MIDDLE_NAME_TEXT_KEY = "ProfilePageMiddleNameTextKey";

        /// <summary>
        /// R_PROFILE_PAGE_FULL_NAME_TEXT_KEY
        /// </summary>
        public const string R_PROFILE_PAGE_FULL_NAME_TEXT_KEY = "ProfilePageFullNameTextKey";

        /// <summary>
        /// R_TAKE_PHOTO_FROM_CAMERA_TEXT_KEY
        /// </summary>
        public const string R_TAKE_PHOTO_FROM_CAMERA_TEXT_KEY = "ChooseFileFromCameraTextKey";

        /// <summary>
        /// R_CHOOSE_PHOTO_FROM_GALLERY_TEXT_KEY
        /// </summary>
        public const string R_CHOOSE_PHOTO_FROM_GALLERY_TEXT_KEY = "ChoosePhotoFromGalleryTextKey";

        /// <summary>
        /// R_PROFILE_REQUIRED_FIELD_VALIDATION_MESSAGE_KEY
        /// </summary>
        public const string R_PROFILE_REQUIRED_FIELD_VALIDATION_MESSAGE_KEY = "RequiredFieldValidationMessageKey";

        /// <summary>
        /// R_USER_PROFILE_AGE_UNIT_TEXT_KEY
        /// </summary>
        public const string R_USER_PROFILE_AGE_UNIT_TEXT_KEY = "AgeUnitTextKey";

        /// <summary>
        /// R_ADDRESS_TEXT_KEY
        /// </summary>
        public const string R_ADDRESS_TEXT_KEY = "AddressTextKey";

        /// <summary>
        /// R_INVALID_PAGEKEY_ERRORMSG_KEY
        /// </summary>
        public const string R_INVALID_PAGEKEY_ERRORMSG_KEY = "InvalidPageKeyErrorMsgKey";

        /// <summary>
        /// R_NO_NETWORK_CONECTIVITY_KEY_FIRST_LINE_KEY
        /// </summary>
        public const string R_NO_NETWORK_CONECTIVITY_KEY_FIRST_LINE_KEY = "NoNetworkConnectivityFirstLineKey";

        /// <summary>
        /// R_NO_NETWORK_CONECTIVITY_KEY_SECOND_LINE_KEY
        /// </summary>
        public const string R_NO_NETWORK_CONECTIVITY_KEY_SECOND_LINE_KEY = "NoNetworkConnectivitySecondLineKey";

        /// <summary>
        /// R_NO_NETWORK_CHECK_CONNECTION_TEXT_KEY
        /// </summary>
        public const string R_NO_NETWORK_CHECK_CONNECTION_TEXT_KEY = "CheckInternetConnectionKey";

        /// <summary>
        /// R_TRY_AGAIN_TEXT_KEY
        /// </summary>
        public const string R_TRY_AGAIN_TEXT_KEY = "TryAgainTextKey";

        /// <summary>
        /// R_ERROR_DATE_KEY
        /// </summary>
        public const string R_ERROR_DATE_KEY = "ErrorDateKey";

        /// <summary>
        /// R_WRONG_DATA_ENTERED_KEY
        /// </summary>
        public const string R_WRONG_DATA_ENTERED_KEY = "WrongDataEnteredKey";


        /// <summary>
        /// R_TODAY_LABEL_KEY
        /// </summary>
        public const string R_TODAY_LABEL_KEY = "TodayLabelKey";

        /// <summary>
        /// R_TABBED_PAGE_DASHBORD_TITLE_KEY
        /// </summary>
        public const string R_TABBED_PAGE_DASHBORD_TITLE_KEY = "TabbedPageDashboardTitleKey";

        /// <summary>
        /// R_TABBED_PAGE_MESSAGE_TITLE_KEY
        /// </summary>
        public const string R_TABBED_PAGE_MESSAGE_TITLE_KEY = "TabbedPageMessageTitleKey";

        /// <summary>
        /// R_TABBED_PAGE_ADD_DATA_TITLE_KEY
        /// </summary>
        public const string R_TABBED_PAGE_ADD_DATA_TITLE_KEY = "TabbedPageAddDataTitleKey";

        /// <summary>
        /// R_TABBED_PAGE_PROFILE_TITLE_KEY
        /// </summary>
        public const string R_TABBED_PAGE_PROFILE_TITLE_KEY = "TabbedPageProfileTitleKey";

        /// <summary>
        /// R_TABBED_PAGE_RESULT_TITLE_KEY
        /// </summary>
        public const string R_TABBED_PAGE_RESULT_TITLE_KEY = "TabbedPageResultTitleKey";


        /// <summary>
        /// R_MEASUREMENT_DETAILS_GROUP
        /// </summary>
        public const string R_MEASUREMENT_DETAILS_GROUP = "MeasurementDetailsGroup";

        /// <summary>
        /// R_DASHBOARD_BP_HEADING_KEY
        /// </summary>
        public const string R_DASHBOARD_BP_HEADING_KEY = "BpHeadingKey";

        /// <summary>
        /// R_DASHBOARD_WEIGHT_HEADING_KEY
        /// </summary>
        public const string R_DASHBOARD_WEIGHT_HEADING_KEY = "WeightHeadingKey";

        /// <summary>
        /// R_DASHBOARD_GLUCOSE_HEADING_KEY
        /// </summary>
        public const string R_DASHBOARD_GLUCOSE_HEADING_KEY = "GlucoseHeadingKey";

        /// <summary>
        /// R_DASHBOARD_STEPS_HEADING_KEY
        /// </summary>
        public const string R_DASHBOARD_STEPS_HEADING_KEY = "StepsHeadingKey";

        /// <summary>
        /// R_DASHBOARD_HBA1C_HEADING_KEY
        /// </summary>
        public const string R_DASHBOARD_HBA1C_HEADING_KEY = "HBA1CHeadingKey";

        /// <summary>
        /// R_GOAL_HEADING_KEY
        /// </summary>
        public const string R_GOAL_HEADING_KEY = "GoalValueKey";

        /// <summary>
        /// R_NO_RECORDS_TEXT_KEY
        /// </summary>
        public const string R_NO_RECORDS_TEXT_KEY = "NoRecordsTextKey";

        /// <summary>
        /// R_PAGE_HEADER_KEY
        /// </summary>
        public const string R_PAGE_HEADER_KEY = "PageHeaderKey";

        /// <summary>
        /// R_EMPTY_VALUE_TEXT_KEY
        /// </summary>
        public const string R_EMPTY_VALUE_TEXT_KEY = "EmptyValueTextKey";

        /// <summary>
        /// R_BMI_HEADING_KEY
        /// </summary>
        public const string R_BMI_HEADING_KEY = "BMIHeadingKey";

        /// <summary>
        /// R_MEETMOMENT_HEADING_KEY
        /// </summary>
        public const string R_MEETMOMENT_HEADING_KEY = "MeetmomentHeadingKey";


        /// <summary>
        /// R_NO_DATA_TEXT_KEY
        /// </summary>
        public const string R_NO_DATA_TEXT_KEY = "NoDataText";


        /// <summary>
        /// R_NO_RESULT_TEXT_KEY
        /// </summary>
        public const string R_NO_RESULT_TEXT_KEY = "NoResultsTextKey";

        /// <summary>
        /// R_DASHBOARD_HEALTH_STATUS_TEXT_KEY
        /// </summary>
        public const string R_DASHBOARD_HEALTH_STATUS_TEXT_KEY = "HealthStatusKey";


        /// <summary>
        /// R_MEASUREMENT_DETAILS_CURRENT_HEADING_KEY
        /// </summary>
        public const string R_MEASUREMENT_DETAILS_CURRENT_HEADING_KEY = "CurrentValueKey";

        /// <summary>
        /// R_MEASUREMENT_DETAILS_MEETMOMENT_HEADING_KEY
        /// </summary>
        public const string R_MEASUREMENT_DETAILS_MEETMOMENT_HEADING_KEY = "MeetmomentTextKey";

        /// <summary>
        /// R_MEASUREMENT_DETAILS_LIST_DATE_HEADING_KEY
        /// </summary>
        public const string R_MEASUREMENT_DETAILS_LIST_DATE_HEADING_KEY = "DateHeadingKey";

        /// <summary>
        /// R_TARGET_GRAPH_LABEL_KEY
        /// </summary>
        public const string R_TARGET_GRAPH_LABEL_KEY = "GraphTargetLabelKey";

        /// <summary>
        /// R_RETRIEVE_DATA_BUTTON_KEY
        /// </summary>
        public const string R_RETRIEVE_DATA_BUTTON_KEY = "RetrieveDataButtonKey";

        /// <summary>
        /// R_DATE_FORMAT_KEY
        /// </summary>
        public const string R_DATE_FORMAT_KEY = "DateFormatKey";

        /// <summary>
        /// R_TIME_FORMAT_KEY
        /// </summary>
        public const string R_TIME_FORMAT_KEY = "TimeFormatKey";

        /// <summary>
        /// R_QUESTIONNAIRE_PAGE_NEXT_BUTTON_KEY
        /// </summary>
        public const string R_QUESTIONNAIRE_PAGE_NEXT_BUTTON_KEY = "NextButtonKey";

        /// <summary>
        /// R_QUESTIONNAIRE_PAGE_PREVIOUS_BUTTON_KEY
        /// </summary>
        public const string R_QUESTIONNAIRE_PAGE_PREVIOUS_BUTTON_KEY = "PreviousButtonKey";

        /// <summary>
        /// R_QUESTIONNAIRE_PAGE_FINISH_BUTTON_KEY
        /// </summary>
        public const string R_QUESTIONNAIRE_PAGE_FINISH_BUTTON_KEY = "FinishButtonKey";

        /// <summary>
        /// R_QUESTIONNAIRE_READ_MORE_TEXT_KEY
        /// </summary>
        public const string R_QUESTIONNAIRE_READ_MORE_TEXT_KEY = "ReadMoreTextKey";

        /// <summary>
        /// R_QUESTIONNAIRE_READ_LESS_TEXT_KEY
        /// </summary>
        public const string R_QUESTIONNAIRE_READ_LESS_TEXT_KEY = "ReadLessTextKey";

        /// <summary>
        /// R_QUESTIONNAIRE_MANDATORY_ANSWER_ERROR_KEY
        /// </summary>
        public const string R_QUESTIONNAIRE_MANDATORY_ANSWER_ERROR_KEY = "MandatoryAnswerErrorKey";

        /// <summary>
        /// R_ERROR_WHILE_RETRIVING_QUESTION_KEY
        /// </summary>
        public const string R_ERROR_WHILE_RETRIVING_QUESTION_KEY = "ErrorWhileRetrvingQuestionKey";

        /// <summary>
        /// R_ERROR_WHILE_UPDATING_TASK_KEY
        /// </summary>
        public const string R_ERROR_WHILE_UPDATING_TASK_KEY = "ErrorWhileUpdatingTaskKey";

        /// <summary>
        /// R_NOT_SUPPORTED_QUESTIONNAIRE_KEY
        /// </summary>
        public const string R_NOT_SUPPORTED_QUESTIONNAIRE_KEY = "NotSupportedQuestionnaireKey";

        /// <summary>
        /// R_COMPLETE_TEXT_LABEL_KEY
        /// </summary>
        public const string R_COMPLETE_TEXT_LABEL_KEY = "CompletedTabLabelTextKey";

        /// <summary>
        /// R_READ_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_READ_BUTTON_TEXT_KEY = "ReadButtonTextKey";

        /// <summary>
        /// R_ERROR_WHILE_RETRIVING_CONTENT_KEY
        /// </summary>
        public const string R_ERROR_WHILE_RETRIVING_CONTENT_KEY = "ErrorWhileRetrivingContentKey";

        /// <summary>
        /// R_EDUCATION_CONTENT_TITLE_KEY
        /// </summary>
        public const string R_EDUCATION_CONTENT_TITLE_KEY = "EducationContentTitleKey";

        /// <summary>
        /// R_EDUCATION_CONTENT_SEARCH_TEXT_KEY
        /// </summary>
        public const string R_EDUCATION_CONTENT_SEARCH_TEXT_KEY = "EducationContentSearchTextKey";

        /// <summary>
        /// R_DONE_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_DONE_BUTTON_TEXT_KEY = "DoneButtonTextKey";

        /// <summary>
        /// R_ERROR_WHILE_UPDATING_KEY
        /// </summary>
        public const string R_ERROR_WHILE_UPDATING_KEY = "ErrorWhileUpdatingKey";

        /// <summary>
        /// R_USER_REGISTRATION_TITLE_KEY
        /// </summary>
        public const string R_USER_REGISTRATION_TITLE_KEY = "UserRegistrationTitleKey";

        /// <summary>
        /// R_FIRST_NAME_PLACEHOLDER_KEY
        /// </summary>
        public const string R_FIRST_NAME_PLACEHOLDER_KEY = "FirstNamePlaceHolderKey";

        /// <summary>
        /// R_MIDDLE_NAME_PLACEHOLDER_KEY
        /// </summary>
        public const string R_MIDDLE_NAME_PLACEHOLDER_KEY = "MiddleNamePlaceHolderKey";

        /// <summary>
        /// R_LAST_NAME_PLACEHOLDER_KEY
        /// </summary>
        public const string R_LAST_NAME_PLACEHOLDER_KEY = "LastNamePlaceHolderKey";

        /// <summary>
        /// R_SSN_NUMBER_PLACEHOLDER_KEY
        /// </summary>
        public const string R_SSN_NUMBER_PLACEHOLDER_KEY = "SsnNumberPlaceHolderKey";

        /// <summary>
        /// R_EMAIL_PLACEHOLDER_KEY
        /// </summary>
        public const string R_EMAIL_PLACEHOLDER_KEY = "EmailPlaceHolderKey";

        /// <summary>
        /// R_CONFIRM_EMAIL_PLACEHOLDER_KEY
        /// </summary>
        public const string R_CONFIRM_EMAIL_PLACEHOLDER_KEY = "ConfirmEmailPlaceHolderKey";

        /// <summary>
        /// R_MOBILE_PHONE_NUMBER_PLACEHOLDRE_KEY
        /// </summary>
        public const string R_MOBILE_PHONE_NUMBER_PLACEHOLDRE_KEY = "MobilePhoneNumberPlaceHolderKey";

        /// <summary>
        /// R_NEXT_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_NEXT_BUTTON_TEXT_KEY = "NextButtonTextKey";

        /// <summary>
        /// R_INVALID_PHONE_NUMBER_ERROR_KEY
        /// </summary>
        public const string R_INVALID_PHONE_NUMBER_ERROR_KEY = "InvalidPhoneNumberErrorKey";

        /// <summary>
        /// R_EMAIL_ADDRESS_MISMATCH_ERROR_KEY
        /// </summary>
        public const string R_EMAIL_ADDRESS_MISMATCH_ERROR_KEY = "EmailAddressMismatchErrorKey";

        /// <summary>
        /// R_EMAIL_ADDRESS_BLANK_ERROR_KEY
        /// </summary>
        public const string R_EMAIL_ADDRESS_BLANK_ERROR_KEY = "EmailAddressBlankErrorKey";

        /// <summary>
        /// R_FIRST_NAME_BLANK_ERROR_KEY
        /// </summary>
        public const string R_FIRST_NAME_BLANK_ERROR_KEY = "FirstNameBlankErrorKey";

        /// <summary>
        /// R_LAST_NAME_BLANK_ERROR_KEY
        /// </summary>
        public const string R_LAST_NAME_BLANK_ERROR_KEY = "LastNameBlankErrorKey";

        /// <summary>
        /// R_MOBILE_NUMBER_BLANK_ERROR_KEY
        /// </summary>
        public const string R_MOBILE_NUMBER_BLANK_ERROR_KEY = "MobileNumberBlankErrorKey";

        /// <summary>
        /// R_SSN_NUMBER_BLANK_ERROR_KEY
        /// </summary>
        public const string R_SSN_NUMBER_BLANK_ERROR_KEY = "SSNNumberBlankErrorKey";

        /// <summary>
        /// R_INFORMED_CONSENT_PAGE_TITLE_KEY
        /// </summary>
        public const string R_INFORMED_CONSENT_PAGE_TITLE_KEY = "InformedConsentPageTitleKey";

        /// <summary>
        /// R_INFORMED_CONSENT_INSTRUCTIONS_LABEL_KEY
        /// </summary>
        public const string R_INFORMED_CONSENT_INSTRUCTIONS_LABEL_KEY = "InformedConsentInstructionsLabelKey";

        /// <summary>
        /// R_INFORMED_CONSENT_LEGAL_AND_PRIVACY_LABEL_KEY
        /// </summary>
        public const string R_INFORMED_CONSENT_LEGAL_AND_PRIVACY_LABEL_KEY = "InformedConcentLegalAndPrivacyLabelKey";

        /// <summary>
        /// R_INFORMED_CONSENT_PRIVACY_LABEL_TEXT_KEY
        /// </summary>
        public const string R_INFORMED_CONSENT_PRIVACY_LABEL_TEXT_KEY = "InformedConsentPrivacyLabelTextKey";

        /// <summary>
        /// R_INFORMED_CONSENT_STORE_DATA_LABEL_TEXT_KEY
        /// </summary>
        public const string R_INFORMED_CONSENT_STORE_DATA_LABEL_TEXT_KEY = "InformedConsentStoreDataLabelTextKey";

        /// <summary>
        /// R_INFORMED_CONSENT_TERMS_LABEL_TEXT_KEY
        /// </summary>
        public const string R_INFORMED_CONSENT_TERMS_LABEL_TEXT_KEY = "InformedConsentTermsLabelTextKey";

        /// <summary>
        /// R_REASON_TITLE_TEXT_KEY
        /// </summary>
        public const string R_REASON_TITLE_TEXT_KEY = "ReasonTitleTextKey";

        /// <summary>
        /// R_REASON_SAVE_TEXT_KEY
        /// </summary>
        public const string R_REASON_SAVE_TEXT_KEY = "ReasonSaveTextKey";

        /// <summary>
        /// R_REASON_EDITOR_PLACEHOLDER_TEXT_KEY
        /// </summary>
        public const string R_REASON_EDITOR_PLACEHOLDER_TEXT_KEY = "ReasonEditorPlaceholderTextKey";

        /// <summary>
        /// R_INFORMED_CONSENT_NEXT_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_INFORMED_CONSENT_NEXT_BUTTON_TEXT_KEY = "InformedConsentNextButtonTextKey";

        /// <summary>
        /// R_STATIC_PAGE_TITLE_KEY
        /// </summary>
        public const string R_STATIC_PAGE_TITLE_KEY = "PageTitle";

        /// <summary>
        /// R_STATIC_PAGE_CONTENT_KEY
        /// </summary>
        public const string R_STATIC_PAGE_CONTENT_KEY = "PageContent";

        /// <summary>
        /// R_PROVIDE_LIST_PAGE_GROUP_KEY
        /// </summary>
        public const string R_PROVIDE_LIST_PAGE_GROUP_KEY = "ProviderListPageGroup";

        /// <summary>
        /// R_PROVIDER_LIST_PAGE_SEARCHBAR_PLACEHOLDER_TEXT_KEY
        /// </summary>
        public const string R_PROVIDER_LIST_PAGE_SEARCHBAR_PLACEHOLDER_TEXT_KEY = "SearchbarPlaceholderTextKey";

        /// <summary>
        /// R_PROVIDER_LIST_PAGE_TITLE_TEXT_KEY
        /// </summary>
        public const string R_PROVIDER_LIST_PAGE_TITLE_TEXT_KEY = "ProviderListPageTitleTextKey";

        /// <summary>
        /// R_PROVIDER_NOT_FOUND_TEXT_KEY
        /// </summary>
        public const string R_PROVIDER_NOT_FOUND_TEXT_KEY = "NoProvidersFoundKey";

        /// <summary>
        /// R_NOTIFICATION_SETTINGS_PAGE_TITLE_KEY
        /// </summary>
        public const string R_NOTIFICATION_SETTINGS_PAGE_TITLE_KEY = "NotificationSettingsPageTitleKey";

        /// <summary>
        /// R_RECIEVE_NOTIFICATION_LABEL_TEXT_KEY
        /// </summary>
        public const string R_RECIEVE_NOTIFICATION_LABEL_TEXT_KEY = "RecieveNotificationLabelTextKey";

        /// <summary>
        /// R_NOTIFICATION_SETTINGS_TIME_LABEL_TEXT_KEY
        /// </summary>
        public const string R_NOTIFICATION_SETTINGS_TIME_LABEL_TEXT_KEY = "NotificationSettingsTimeLabelTextKey";

        /// <summary>
        /// R_NO_NOTIFICATIONS_TEXT_KEY
        /// </summary>
        public const string R_NO_NOTIFICATIONS_TEXT_KEY = "NoNotificationsTextKey";

        /// <summary>
        /// R_TODO_COMPLETED_TEXT_KEY
        /// </summary>
        public const string R_TODO_COMPLETED_TEXT_KEY = "TodoCompletedTextKey";

        /// <summary>
        /// R_DONE_BUTTON_KEY
        /// </summary>
        public const string R_DONE_BUTTON_KEY = "DoneButtonTextKey";

        /// <summary>
        /// R_START_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_START_BUTTON_TEXT_KEY = "StartButtonTextKey";

        /// <summary>
        /// R_INTERPRETATION_TEXT_NORMAL_KEY
        /// </summary>
        public const string R_INTERPRETATION_TEXT_NORMAL_KEY = "InterpretationNormalTextKey";

        /// <summary>
        /// R_INTERPRETATION_TEXT_ABSOLUTE_KEY
        /// </summary>
        public const string R_INTERPRETATION_TEXT_ABSOLUTE_KEY = "InterpretationAbsoluteTextKey";

        /// <summary>
        /// R_INTERPRETATION_TEXT_EXCEEDED_KEY
        /// </summary>
        public const string R_INTERPRETATION_TEXT_EXCEEDED_KEY = "InterpretationExceededTextKey";

        /// <summary>
        /// R_BRAND_TEXT_KEY
        /// </summary>
        public const string R_BRAND_TEXT_KEY = "BrandTextKey";

        /// <summary>
        /// R_NAME_TEXT_KEY
        /// </summary>
        public const string R_NAME_TEXT_KEY = "NameTextKey";

        /// <summary>
        /// R_PRESCIRBER_TEXT_KEY
        /// </summary>
        public const string R_PRESCIRBER_TEXT_KEY = "PrescirberTextKey";

        /// <summary>
        /// R_PRESCRIPTIONDATE_TEXT_KEY
        /// </summary>
        public const string R_PRESCRIPTIONDATE_TEXT_KEY = "PrescriptionDateTextKey";
        /// <summary>
        /// R_SEARCHBOX_TEXT_KEY
        /// </summary>
        public const string R_SEARCHBOX_TEXT_KEY = "SearchBoxTextKey";

        /// <summary>
        /// R_SIGNOTE_TEXT_KEY
        /// </summary>
        public const string R_SIGNOTE_TEXT_KEY = "SigNoteTextKey";

        /// <summary>
        /// R_FREQUENCY_TEXT_KEY
        /// </summary>
        public const string R_FREQUENCY_TEXT_KEY = "Frequency";

        /// <summary>
        /// R_DOSE_TEXT_KEY
        /// </summary>
        public const string R_DOSE_TEXT_KEY = "DoseUnitTextKey";

        /// <summary>
        /// R_START_DATE_KEY
        /// </summary>
        public const string R_START_DATE_KEY = "StartDateKey";

        /// <summary>
        /// R_END_DATE_KEY
        /// </summary>
        public const string R_END_DATE_KEY = "EndDateKey";

        /// <summary>
        /// R_DONE_BUTTON_VALUE_KEY
        /// </summary>
        public const string R_DONE_BUTTON_VALUE_KEY = "DoneButtonValueKey";

        /// <summary>
        /// R_TIME_LABEL_VALUE_KEY
        /// </summary>
        public const string R_TIME_LABEL_VALUE_KEY = "TimeLabelValueKey";

        /// <summary>
        /// R_SIG_LABEL_VALUE_KEY
        /// </summary>
        public const string R_SIG_LABEL_VALUE_KEY = "SIGLabelValueKey";

        /// <summary>
        /// R_NAME_PLACEHOLDER_TEXT_KEY
        /// </summary>
        public const string R_NAME_PLACEHOLDER_TEXT_KEY = "NamePlaceholderTextKey";

        /// <summary>
        /// R_SIGNOTE_PLACEHOLDER_TEXT_KEY
        /// </summary>
        public const string R_SIGNOTE_PLACEHOLDER_TEXT_KEY = "SigNotePlaceholderTextKey";

        /// <summary>
        /// R_PRESCRIPTIONDATE_PLACEHOLDER_TEXT_KEY
        /// </summary>
        public const string R_PRESCRIPTIONDATE_PLACEHOLDER_TEXT_KEY = "PrescriptionDatePlaceholderTextKey";

        /// <summary>
        /// R_START_DATE_PLACEHOLDER_KEY
        /// </summary>
        public const string R_START_DATE_PLACEHOLDER_KEY = "StartDatePlaceholderKey";

        /// <summary>
        /// R_END_DATE_PLACEHOLDER_KEY
        /// </summary>
        public const string R_END_DATE_PLACEHOLDER_KEY = "EndDatePlaceholderKey";

        /// <summary>
        /// R_REQUIREDFIELD_MESSAGE_KEY
        /// </summary>
        public const string R_REQUIREDFIELD_MESSAGE_KEY = "RequiredFieldKey";

        /// <summary>
        /// R_STARTDATE_MESSAGE_KEY
        /// </summary>
        public const string R_STARTDATE_MESSAGE_KEY = "StartDateErrorKey";

        /// <summary>
        /// R_ENDDATE_MESSAGE_KEY
        /// </summary>
        public const string R_ENDDATE_MESSAGE_KEY = "EndDateErrorKey";

        /// <summary>
        /// R_SELECT_PRESCIBER_NAME_KEY
        /// </summary>
        public const string R_SELECT_PRESCIBER_NAME_KEY = "SelectPrescriberName";

        /// <summary>
        /// R_MEDICATION_NO_RECORDS_FOUND_KEY
        /// </summary>
        public const string R_MEDICATION_NO_RECORDS_FOUND_KEY = "NoRecordsTextKey";

        /// <summary>
        /// R_DOB_PLACEHOLDER_TEXT_KEY
        /// </summary>
        public const string R_DOB_PLACEHOLDER_TEXT_KEY = "DOBPlaceholderTextKey";

        /// <summary>
        /// R_ENTER_NAME_KEY
        /// </summary>
        public const string R_ENTER_NAME_KEY = "EnterNameKey";

        /// <summary>
        /// R_DONE_TEXT_KEY
        /// </summary>
        public const string R_DONE_TEXT_KEY = "DoneTextKey";

        /// <summary>
        /// R_OTHER_TEXT_KEY
        /// </summary>
        public const string R_OTHER_TEXT_KEY = "OtherTextKey";

        /// <summary>
        /// R_MEDICATION_TEXT_KEY
        /// </summary>
        public const string R_MEDICATION_TEXT_KEY = "MedicationTextKey";

        /// <summary>
        /// R_PRESCRIBTION_TEXT_KEY
        /// </summary>
        public const string R_PRESCRIBTION_TEXT_KEY = "PrescribtionTextKey";

        /// <summary>
        /// R_DETAILS_TEXT_KEY
        /// </summary>
        public const string R_DETAILS_TEXT_KEY = "DetailsTextKey";

        /// <summary>
        /// R_UNAUTHORIZED_TITLE_TEXT_KEY
        /// </summary>
        public const string R_UNAUTHORIZED_TITLE_TEXT_KEY = "UnauthorizedTitleTextKey";

        /// <summary>
        /// R_UNAUTHORIZED_MESSAGE_TEXT_KEY
        /// </summary>
        public const string R_UNAUTHORIZED_MESSAGE_TEXT_KEY = "UnauthorizedMessageKey";

        /// <summary>
        /// R_BACKGROUND_SYNC_MESSAGE_KEY
        /// </summary>
        public const string R_BACKGROUND_SYNC_MESSAGE_KEY = "BackgroundSyncMessageKey";

        /// <summary>
        /// R_PRIVACY_POLICY_KEY
        /// </summary>
        public const string R_PRIVACY_POLICY_KEY = "PrivacyPolicy";

        /// <summary>
        /// R_STORE_ALL_DATA_KEY
        /// </summary>
        public const string R_STORE_ALL_DATA_KEY = "StoreAllData";

        /// <summary>
        /// R_TERMS_OF_USE_KEY
        /// </summary>
        public const string R_TERMS_OF_USE_KEY = "TermsOfUse";

        /// <summary>
        /// R_DIARY_GROUP
        /// </summary>
        public const string R_DIARY_GROUP = "DiaryGroup";

        /// <summary>
        /// R_DIARY_DATE_TIME_TEXT_KEY
        /// </summary>
        public const string R_DIARY_DATE_TIME_TEXT_KEY = "DateTimeTextKey";

        /// <summary>
        /// R_DIARY_MOOD_TEXT_KEY
        /// </summary>
        public const string R_DIARY_MOOD_TEXT_KEY = "MoodTextKey";

        /// <summary>
        /// R_DIARY_CARE_NETWORK_TEXT_KEY
        /// </summary>
        public const string R_DIARY_CARE_NETWORK_TEXT_KEY = "CareNetworkTextKey";

        /// <summary>
        /// R_REMOVE_DIARY_TEXT_KEY
        /// </summary>
        public const string R_REMOVE_DIARY_TEXT_KEY = "RemoveDiaryTextKey";

        /// <summary>
        /// R_FUTURE_DATETIME_ERROR_TEXT_KEY
        /// </summary>
        public const string R_FUTURE_DATETIME_ERROR_TEXT_KEY = "FutureDateTimeErrorTextKey";

        /// <summary>
        /// R_EDITOR_BLANK_ERROR_TEXT_KEY
        /// </summary>
        public const string R_EDITOR_BLANK_ERROR_TEXT_KEY = "DiaryEditorBlankErrorTextKey";

        /// <summary>
        /// R_PHOTO_FILE_TEXT_KEY
        /// </summary>
        public const string R_PHOTO_FILE_TEXT_KEY = "PhotoFileTextKey";

        /// <summary>
        /// R_EDITOR_PLACEHOLDER_TEXT_KEY
        /// </summary>
        public const string R_EDITOR_PLACEHOLDER_TEXT_KEY = "EditorPlaceholderTextKey";

        /// <summary>
        /// R_DIARY_UPLOAD_IMAGE_TEXT_KEY
        /// </summary>
        public const string R_DIARY_UPLOAD_IMAGE_TEXT_KEY = "UploadImageTextKey";

        /// <summary>
        /// R_DIARY_TAKE_PICTURE_TEXT_KEY
        /// </summary>
        public const string R_DIARY_TAKE_PICTURE_TEXT_KEY = "TakePictureTextKey";

        /// <summary>
        /// R_DIARY_UPLOAD_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_DIARY_UPLOAD_BUTTON_TEXT_KEY = "UploadButtonTextKey";

        /// <summary>
        /// R_DIARY_DONE_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_DIARY_DONE_BUTTON_TEXT_KEY = "DoneButtonTextKey";

        /// <summary>
        /// R_DIARY_CANCEL_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_DIARY_CANCEL_BUTTON_TEXT_KEY = "CancelButtonTextKey";

        /// <summary>
        /// R_DELETE_ATTACHMENT_TEXT_KEY
        /// </summary>
        public const string R_DELETE_ATTACHMENT_TEXT_KEY = "DeleteAttachmentTextKey";

        /// <summary>
        /// R_NO_UPLOAD_FILES_TEXT_KEY
        /// </summary>
        public const string R_NO_UPLOAD_FILES_TEXT_KEY = "NoUploadFilesTextKey";

        /// <summary>
        /// R_ADD_NEW_DIARY_HEADER_TEXT_KEY
        /// </summary>
        public const string R_ADD_NEW_DIARY_HEADER_TEXT_KEY = "AddNewDiaryHeaderTextKey";

        /// <summary>
        /// R_DELETE_ATTACHMENT_INSTRUCTION_KEY
        /// </summary>
        public const string R_DELETE_ATTACHMENT_INSTRUCTION_KEY = "DeleteAttachmentInstructionKey";

        /// <summary>
        /// R_DIARY_CAMERA_PERMISSION_TEXT_KEY
        /// </summary>
        public const string R_DIARY_CAMERA_PERMISSION_TEXT_KEY = "CameraPermissionTextKey";

        /// <summary>
        /// R_DIARY_STORAGE_PERMISSION_TEXT_KEY
        /// </summary>
        public const string R_DIARY_STORAGE_PERMISSION_TEXT_KEY = "StoragePermissionTextKey";

        /// <summary>
        /// R_ERROR_WHILE_DOWNLOADING_ATTACHMENT_KEY
        /// </summary>
        public const string R_ERROR_WHILE_DOWNLOADING_ATTACHMENT_KEY = "ErrorWhileDownloadingAttachment";

        /// <summary>
        /// R_DELETE_ATTACHMENT_TEXT_iOS_KEY
        /// </summary>
        public const string R_DELETE_ATTACHMENT_TEXT_iOS_KEY = "DeleteAttachmentInstructioniOSKey";

        /// <summary>
        /// R_DELETE_ATTACHMENT_TEXT_ANDROID_KEY
        /// </summary>
        public const string R_DELETE_ATTACHMENT_TEXT_ANDROID_KEY = "DeleteAttachmentInstructionAndroidKey";

        /// <summary>
        /// R_ACC_INFO_TITLE_LABEL_TEXT_KEY
        /// </summary>
        public const string R_ACC_INFO_TITLE_LABEL_TEXT_KEY = "AccInfoTitleLabelTextKey";

        /// <summary>
        /// R_ACC_INFO_INSTRUCTION_LABEL_TEXT_KEY
        /// </summary>
        public const string R_ACC_INFO_INSTRUCTION_LABEL_TEXT_KEY = "AccInfoInstructionLabelTextKey";

        /// <summary>
        /// R_ACC_INFO_CONNECT_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_ACC_INFO_CONNECT_BUTTON_TEXT_KEY = "AccInfoConnectButtonTextKey";

        /// <summary>
        /// R_ACC_INFO_SKIP_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_ACC_INFO_SKIP_BUTTON_TEXT_KEY = "AccInfoSkipButtonTextKey";

        /// <summary>
        /// R_HEALTH_KIT_RECONNECT_INSTRUCTION_LABEL_TEXT_KEY
        /// </summary>
        public const string R_HEALTH_KIT_RECONNECT_INSTRUCTION_LABEL_TEXT_KEY = "HealthKitReconnectInstructionLabelTextKey";

        /// <summary>
        /// R_HEALTH_KIT_RECONNECT_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_HEALTH_KIT_RECONNECT_BUTTON_TEXT_KEY = "HealthKitReconnectButtonTextKey";

        /// <summary>
        /// R_ACCEPT_REQUIRED_CONSENT_ERROR_MSG_KEY
        /// </summary>
        public const string R_ACCEPT_REQUIRED_CONSENT_ERROR_MSG_KEY = "AcceptRequiredConsentErrorMsgKey";

        /// <summary>
        /// R_INVALID_STEPS_ENTERED_ERR_MSG_KEY
        /// </summary>
        public const string R_INVALID_STEPS_ENTERED_ERR_MSG_KEY = "InvalidStepsEnteredErrMsgKey";

        /// <summary>
        /// R_INVALID_BLOOD_PRESSURE_ENTERED_MSG_KEY
        /// </summary>
        public const string R_INVALID_BLOOD_PRESSURE_ENTERED_MSG_KEY = "InvalidBloodPressureEnteredMsgKey";

        /// <summary>
        /// R_NO_DATA_FOUND_TEXT_KEY
        /// </summary>
        public const string R_NO_DATA_FOUND_TEXT_KEY = "NoDataFound";

        /// <summary>
        /// R_PAGE_NOT_FOUND_KEY
        /// </summary>
        public const string R_PAGE_NOT_FOUND_KEY = "PageNotFoundKey";

        /// <summary>
        /// R_NOT_FOUND_DIARY_KEY
        /// </summary>
        public const string R_NOT_FOUND_DIARY_KEY = "NotFoundDiaryKey";

        /// <summary>
        /// R_NOT_FOUND_MEDICATION_KEY
        /// </summary>
        public const string R_NOT_FOUND_MEDICATION_KEY = "NotFoundMedicationKey";

        /// <summary>
        /// R_NOT_FOUND_EDUCATION_KEY
        /// </summary>
        public const string R_NOT_FOUND_EDUCATION_KEY = "NotFoundEducationKey";

        /// <summary>
        /// R_NOT_FOUND_APPOINMENT_KEY
        /// </summary>
        public const string R_NOT_FOUND_APPOINMENT_KEY = "NotFoundAppoinmentKey";

        /// <summary>
        /// R_NOT_FOUND_DEVICES_KEY
        /// </summary>
        public const string R_NOT_FOUND_DEVICES_KEY = "NotFoundDevicesKey";

        /// <summary>
        /// R_NOT_FOUND_EDUCATION_CONTENT_KEY
        /// </summary>
        public const string R_NOT_FOUND_EDUCATION_CONTENT_KEY = "NotFoundEducationContentKey";

        /// <summary>
        /// R_NO_TASK_EXPLAINATION_FOUND_KEY
        /// </summary>
        public const string R_NO_TASK_EXPLAINATION_FOUND_KEY = "NoTaskExplainationFoundKey";

        /// <summary>
        /// R_CANCEL_TEXT_KEY
        /// </summary>
        public const string R_CANCEL_TEXT_KEY = "CancelTextKey";

        /// <summary>
        /// R_FUTURE_DATE_NOT_ALLOWED_KEY
        /// </summary>
        public const string R_FUTURE_DATE_NOT_ALLOWED_KEY = "FutureDateNotAllowedKey";

        /// <summary>
        /// R_STATIC_HEADER_LABELTEXTKEY
        /// </summary>
        public const string R_STATIC_HEADER_LABELTEXTKEY = "StaticHeaderLabelTextKey";

        /// <summary>
        /// R_STATIC_PAGE_DISCRIPTION_TEXT_KEY
        /// </summary>
        public const string R_STATIC_PAGE_DISCRIPTION_TEXT_KEY = "StaticPageDiscriptionTextKey";

        /// <summary>
        /// R_STATIC_PAGE_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_STATIC_PAGE_BUTTON_TEXT_KEY = "StaticPageButtonTextKey";

        /// <summary>
        /// R_NOT_FOUND_FILE_KEY
        /// </summary>
        public const string R_NOT_FOUND_FILE_KEY = "NotFoundFileKey";

        /// <summary>
        /// R_ANDROID_PLAYSTORE_LINK_KEY
        /// </summary>
        public const string R_ANDROID_PLAYSTORE_LINK_KEY = "AndroidPlaystoreLinkKey";

        /// <summary>
        /// R_IOS_APPSTORE_LINK_KEY
        /// </summary>
        public const string R_IOS_APPSTORE_LINK_KEY = "IosAppstoreLinkKey";

        /// <summary>
        /// R_WINDOWS_MARKET_LINK_KEY
        /// </summary>
        public const string R_WINDOWS_MARKET_LINK_KEY = "WindowsMarketLinkKey";

        #region DIARY

        /// <summary>
        /// R_CAMERA_STORAGE_PERMISSION_TEXT_KEY
        /// </summary>
        public const string R_CAMERA_STORAGE_PERMISSION_TEXT_KEY = "CameraStoragePermissionTextKey";

        /// <summary>
        /// R_STORAGE_PERMISSION_TEXT_KEY
        /// </summary>
        public const string R_STORAGE_PERMISSION_TEXT_KEY = "StoragePermissionTextKey";

        #endregion

        #region DEVICE

        /// <summary>
        /// R_DEVICES_GROUP
        /// </summary>
        public const string R_DEVICES_GROUP = "DevicesGroup";

        /// <summary>
        /// R_SUPPORTED_DEVICE_GROUP
        /// </summary>
        public const string R_SUPPORTED_DEVICE_GROUP = "SupportedDeviceGroup";


        /// <summary>
        /// R_RETRIEVE_DATA_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_RETRIEVE_DATA_BUTTON_TEXT_KEY = "RetrieveDataButtonTextKey";

        /// <summary>
        /// R_CONTINUE_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_CONTINUE_BUTTON_TEXT_KEY = "ContinueButtonTextKey";


        /// <summary>
        /// R_ADD_DEVICE_TEXT_KEY
        /// </summary>
        public const string R_ADD_DEVICE_TEXT_KEY = "AddDeviceTextKey";

        /// <summary>
        /// R_AVAILABLE_DEVICE_TEXT_KEY
        /// </summary>
        public const string R_AVAILABLE_DEVICE_TEXT_KEY = "AvailableDeviceTextKey";

        /// <summary>
        /// R_CONNECTED_DEVICES_TEXT_KEY
        /// </summary>
        public const string R_CONNECTED_DEVICE_TEXT_KEY = "ConnectedDeviceTextKey";

        /// <summary>
        /// R_BLUETOOTH_ON_MESSAGE_KEY
        /// </summary>
        public const string R_BLUETOOTH_ON_MESSAGE_KEY = "BluetoothOnMessageKey";

        /// <summary>
        /// R_PAIR_DEVICE_TEXT_KEY
        /// </summary>
        public const string R_PAIR_DEVICE_TEXT_KEY = "PairDeviceTextKey";

        /// <summary>
        /// R_START_PAIRING_TEXT_KEY
        /// </summary>
        public const string R_START_PAIRING_TEXT_KEY = "StartPairingTextKey";

        /// <summary>
        /// R_FIRMWARE_TEXT_KEY
        /// </summary>
        public const string R_FIRMWARE_TEXT_KEY = "FirmwareTextKey";

        /// <summary>
        /// R_SERIAL_NUMBER_TEXT_KEY
        /// </summary>
        public const string R_SERIAL_NUMBER_TEXT_KEY = "SerialNumberTextKey";

        /// <summary>
        /// R_LAST_SYNCED_TEXT_KEY
        /// </summary>
        public const string R_LAST_SYNCED_TEXT_KEY = "LastSyncedTextKey";

        /// <summary>
        /// R_LAST_MEASUREMENT_TEXT_KEY
        /// </summary>
        public const string R_LAST_MEASUREMENT_TEXT_KEY = "LastMeasurementTextKey";

        /// <summary>
        /// R_ADD_DEVICE_INFO_TEXT_KEY
        /// </summary>
        public const string R_ADD_DEVICE_INFO_TEXT_KEY = "AddDeviceInfoTextKey";

        /// <summary>
        /// R_SUPPORTED_DEVICES_TEXT_KEY
        /// </summary>
        public const string R_SUPPORTED_DEVICES_TEXT_KEY = "SupportedDevicesTextKey";

        /// <summary>
        /// R_SEARCHING_NEAR_BY_DEVICES_TEXT_KEY
        /// </summary>
        public const string R_SEARCHING_NEAR_BY_DEVICES_TEXT_KEY = "SearchingNearByDevicesTextKey";

        /// <summary>
        /// R_PAIRING_PROGRESS_TEXT_KEY
        /// </summary>
        public const string R_PAIRING_PROGRESS_TEXT_KEY = "PairingProgressTextKey";

        /// <summary>
        /// R_ERROR_WHILE_DEVICE_PAIRING_TEXT_KEY
        /// </summary>
        public const string R_ERROR_WHILE_DEVICE_PAIRING_TEXT_KEY = "ErrorWhileDevicePairingTextKey";

        /// <summary>
        /// R_MULTIPLE_DEVICES_TEXT_KEY
        /// </summary>
        public const string R_MULTIPLE_DEVICES_TEXT_KEY = "MultipleDevicesTextKey";


        /// <summary>
        /// R_RECORD_FIRST_MEASUREMENT_TEXT_KEY
        /// </summary>
        public const string R_RECORD_FIRST_MEASUREMENT_TEXT_KEY = "RecordFirstMeasurementTextKey";

        /// <summary>
        /// R_FIRST_MEASUREMENT_SUCCESS_TEXT_KEY
        /// </summary>
        public const string R_FIRST_MEASUREMENT_SUCCESS_TEXT_KEY = "FirstMeasurementSuccessTextKey";

        /// <summary>
        /// R_MULTIPLE_DEVICES_GROUT_TEXT_KEY
        /// </summary>
        public const string R_MULTIPLE_DEVICES_GROUT_TEXT_KEY = "MultipleDevicesGroupTextKey";

        /// <summary>
        /// R_STAND_AND_TAKE_MEASUREMENT_TEXT_KEY
        /// </summary>
        public const string R_STAND_AND_TAKE_MEASUREMENT_TEXT_KEY = "StandAndTakeMeasurementTextKey";

        /// <summary>
        /// R_DEVICE_DETAILS_TEXT_KEY
        /// </summary>
        public const string R_DEVICE_DETAILS_TEXT_KEY = "DeviceDetailsTextKey";

        /// <summary>
        /// R_REMOVE_DEVICE_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_REMOVE_DEVICE_BUTTON_TEXT_KEY = "RemoveDeviceButtonTextKey";

        /// <summary>
        /// R_DEVICE_ONLINE_TEXT_KEY
        /// </summary>
        public const string R_DEVICE_ONLINE_TEXT_KEY = "DeviceOnlineTextKey";


        /// <summary>
        /// R_DEVICE_OFFINE_TEXT_KEY
        /// </summary>
        public const string R_DEVICE_OFFINE_TEXT_KEY = "DeviceOfflineTextKey";

        /// <summary>
        /// R_DEVICE_DATA_SYNCED_SUCCESS_TEXT_KEY
        /// </summary>
        public const string R_DEVICE_DATA_SYNCED_SUCCESS_TEXT_KEY = "DeviceDataSyncedSuccessTextKey";

        /// <summary>
        /// R_REMOVE_DEVICE_CONFIRMATION_POPUP_TEXT_KEY
        /// </summary>
        public const string R_REMOVE_DEVICE_CONFIRMATION_POPUP_TEXT_KEY = "RemoveDeviceConfirmationPopupTextKey";

        /// <summary>
        /// R_DEVICE_DONE_BUTTON_TEXT_KEY
        /// </summary>
        public const string R_DEVICE_DONE_BUTTON_TEXT_KEY = "DeviceDoneButtonTextKey";

        /// <summary>
        /// R_SUCCESS_TEXT_KEY
        /// </summary>
        public const string R_SUCCESS_TEXT_KEY = "SuccessTextKey";

        /// <summary>
        /// R_NAME_KEY
        /// </summary>
        public const string R_NAME_KEY = "NameKey";

        /// <summary>
        /// R_SUBTITLE_KEY
        /// </summary>
        public const string R_SUBTITLE_KEY = "SubtitleKey";

        /// <summary>
        /// R_PAIR_INSTRUCTION_KEY
        /// </summary>
        public const string R_PAIR_INSTRUCTION_KEY = "PairInstructionKey";

        /// <summary>
        /// R_SYNC_INSTRUCTION_KEY
        /// </summary>
        public const string R_SYNC_INSTRUCTION_KEY = "SyncInstructionKey";

        /// <summary>
        /// R_SUCCESS_PAIRING_TEXT_KEY
        /// </summary>
        public const string R_SUCCESS_PAIRING_TEXT_KEY = "SuccessPairingTextKey";

        /// <summary>
        /// R_DEVICE_HTML_FORMAT_KEY
        /// </summary>
        public const string R_DEVICE_HTML_FORMAT_KEY = "DeviceHtmlFormatKey";

        /// <summary>
        /// R_PAIRED_DEVICES_TEXT_KEY
        /// </summary>
        public const string R_PAIRED_DEVICES_TEXT_KEY = "PairedDevicesTextKey";


        /// <summary>
        /// R_DEVICE_MENU_GROUP_KEY
        /// </summary>
        public const string R_DEVICE_MENU_GROUP_KEY = "DeviceMenuGroup";


        /// <summary>
        /// R_MULTIPLE_DEVICE_FOUND_HEADER_KEY
        /// </summary>
        public const string R_MULTIPLE_DEVICE_FOUND_HEADER_KEY = "MultipleDeviceFound";

        /// <summary>
        /// R_DEVICE_DETAIL_HTML_KEY
        /// </summary>
        public const string R_DEVICE_DETAIL_HTML_KEY = "DeviceDetailHtmlKey";

        /// <summary>
        /// R_DEVICE_PAIRING_STATUS_HEADER_KEY
        /// </summary>
        public const string R_DEVICE_PAIRING_STATUS_HEADER_KEY = "DevicePairingStatusHeaderTextKey";

        /// <summary>
        /// R_DEVICE_SYNC_ACTIVITY_QUESTION_TEXT_KEY
        /// </summary>
        public const string R_DEVICE_SYNC_ACTIVITY_QUESTION_TEXT_KEY = "DeviceSyncActivityQuestionTextkey";

        /// <summary>
        /// R_DEVICE_NEW_ACTIVITY_TEXT_KEY
        /// </summary>
        public const string R_DEVICE_NEW_ACTIVITY_TEXT_KEY = "DeviceNewActivityTextKey";


        /// <summary>
        /// R_RETRIVE_DEVICE_DATA_TEXT_KEY
        /// </summary>
        public const string R_RETRIVE_DEVICE_DATA_TEXT_KEY = "RetriveDeviceDataButtonTextKey";

        /// <summary>
        /// R_RECORDS_UPDATED_MESSAGE_KEY
        /// </summary>
        public const string R_RECORDS_UPDATED_MESSAGE_KEY = "RecordUpdatedMessageKey";


        /// <summary>
        /// R_MI_SCALE_DEVICE_KEY
        /// </summary>
        public const string R_MI_SCALE_DEVICE_KEY = "MI_SCALE";

        /// <summary>
        /// R_MIBCS_DEVICE_KEY
        /// </summary>
        public const string R_MIBCS_DEVICE_KEY = "MIBCS";

        /// <summary>
        /// R_013197F93BC2D5F2F4_DEVICE_KEY
        /// </summary>
        public const string R_013197F93BC2D5F2F4_DEVICE_KEY = "013197F93BC2D5F2F4";

        /// <summary>
        /// R_01319_DEVICE_KEY
        /// </summary>
        public const string R_01319_DEVICE_KEY = "01319";

        /// <summary>
        /// R_A6_BT_DEVICE_KEY
        /// </summary>
        public const string R_A6_BT_DEVICE_KEY = "A6 BT";

        /// <summary>
        /// R_BEURER_GL50EVO_DEVICE_KEY
        /// </summary>
        public const string R_BEURER_GL50EVO_DEVICE_KEY = "Beurer GL50EVO";

        /// <summary>
        /// R_BM57_DEVICE_KEY
        /// </summary>
        public const string R_BM57_DEVICE_KEY = "BM57";

        /// <summary>
        /// R_CONTOUR780_DEVICE_KEY
        /// </summary>
        public const string R_CONTOUR780_DEVICE_KEY = "Contour780";

        #endregion

        #region "Care Networks"

        /// <summary>
        /// R_CARE_NETWORKS_TITLE_KEY
        /// </summary>
        public const string R_CARE_NETWORKS_TITLE_KEY = "CareNetworksTitleKey";

        /// <summary>
        /// R_CARE_NETWORK_MEDICAL_RECORD_HEADER_KEY
        /// </summary>
        public const string R_CARE_NETWORK_MEDICAL_RECORD_HEADER_KEY = "CareNetworkMedicalRecordHeaderKey";

        /// <summary>
        /// R_CARE_NETWORK_CARE_TEAM_HEADER_KEY
        /// </summary>
        public const string R_CARE_NETWORK_CARE_TEAM_HEADER_KEY = "CareNetworkCareTeamListHeaderKey";

        /// <summary>
        /// R_CARE_NETWORK_VIEW_MEDICAL_RECORD_LABEL_KEY
        /// </summary>
        public const string R_CARE_NETWORK_VIEW_MEDICAL_RECORD_LABEL_KEY = "CareNetworkViewMedicalRecordLabelKey";

        /// <summary>
        /// R_CARE_NETWORK_LAST_SYNCED_LABEL_KEY
        /// </summary>
        public const string R_CARE_NETWORK_LAST_SYNCED_LABEL_KEY = "CareNetworkLastSyncedLabelKey";

        /// <summary>
        /// R_CARE_NETWORK_INFO_TEXT_1_KEY
        /// </summary>
        public const string R_CARE_NETWORK_INFO_TEXT_1_KEY = "CareNetworkInfoText1key";

        /// <summary>
        /// R_CARE_NETWORK_INFO_TEXT_2_KEY
        /// </summary>
        public const string R_CARE_NETWORK_INFO_TEXT_2_KEY = "CareNetworkInfoText2key";

        #endregion

        #region Add Files
        /// <summary>
        /// R_ISREQUIRED_KEY
        /// </summary>
        public const string R_IS_REQUIRED_KEY = "IsRequiredKey";
        /// <summary>
        /// R_MINIMUMVALUE_KEY
        /// </summary>
        public const string R_MINIMUM_VALUE_KEY = "MinimumValueKey";

        /// <summary>
        /// R_MAXIMUMVALUE_KEY
        /// </summary>
        public const string R_MAXIMUM_VALUE_KEY = "MaximumValueKey";

        /// <summary>
        /// R_REGX_KEY
        /// </summary>
        public const string R_REGX_KEY = "RegxKey";

        /// <summary>
        /// R_ISDISABLED_KEY
        /// </summary>
        public const string R_IS_DISABLED_KEY = "IsDisabled";

        /// <summary>
        /// R_EMAIL_KEY
        /// </summary>
        public const string R_EMAIL_KEY = "EmailKey";

        /// <summary>
        /// R_PHONENUMBER_KEY
        /// </summary>
        public const string R_PHONE_NUMBER_KEY = "PhoneNumberKey";

        /// <summary>
        /// R_GENDER_KEY
        /// </summary>
        public const string R_GENDER_KEY = "GenderKey";

        /// <summary>
        /// R_DATEODBIRTH_KEY
        /// </summary>
        public const string R_DATE_OF_BIRTH_KEY = "DateOfBirthKey";

        /// <summary>
        /// R_DOCUMENT_KEY
        /// </summary>
        public const string R_DOCUMENT_KEY = "Document";

        /// <summary>
        /// R_DESCRIPTION_KEY
        /// </summary>
        public const string R_DESCRIPTION_KEY = "Description";

        /// <summary>
        /// R_TYPE_KEY
        /// </summary>
        public const string R_TYPE_KEY = "Type";

        /// <summary>
        /// R_NOTE_KEY
        /// </summary>
        public const string R_NOTE_KEY = "Note";

        /// <summary>
        /// R_FILES_KEY
        /// </summary>
        public const string R_FILES_KEY = "Files";

        /// <summary>
        /// R_REMOVE_KEY
        /// </summary>
        public const string R_REMOVE_KEY = "RemoveKey";

        /// <summary>
        /// R_UPLOAD_KEY
        /// </summary>
        public const string R_UPLOAD_KEY = "UploadKey";

        /// <summary>
        /// R_REMOVEITEM_KEY
        /// </summary>
        public const string R_REMOVE_ITEM_KEY = "RemoveItemKey";

        /// <summary>
        /// R_SELECT_TYPE_TEXT_KEY
        /// </summary>
        public const string R_SELECT_TYPE_TEXT_KEY = "SelectTypeTextkey";

        /// <summary>
        /// R_OTHER_FILE_DESC_TEXT_KEY
        /// </summary>
        public const string R_OTHER_FILE_TEXT_KEY = "OtherFileTextKey";

        /// <summary>
        /// R_NO_FILE_ATTACH_MESSAGE_TEXT_KEY
        /// </summary>
        public const string R_NO_FILE_ATTACHED_MESSAGE_TEXT_KEY = "NoFileAttachedMessageTextKey";

        /// <summary>
        /// R_FILE_DESCRIPTION_ERROR_MSG_TEXT_KEY
        /// </summary>
        public const string R_FILE_DESCRIPTION_ERROR_MESSAGE_TEXT_KEY = "FileDescriptionErrorMessageTextKey";

        /// <summary>
        /// R_FILE_TYPE_ERROR_MSG_TEXT_KEY
        /// </summary>
        public const string R_FILE_TYPE_ERROR_MESSAGE_TEXT_KEY = "FileTypeErrorMessageTextKey";

        /// <summary>
        /// R_FILE_NOTE_ERROR_MSG_TEXT_KEY
        /// </summary>
        public const string R_FILE_NOTE_ERROR_MESSAGE_TEXT_KEY = "FileNoteErrorMessageTextKey";

        /// <summary>
        /// R_FILE_ATTACHMENT_ERROR_TEXT_KEY
        /// </summary>
        public const string R_FILE_ATTACHMENT_ERROR_MESSAGE_TEXT_KEY = "FileAttachmentErrorMessageTextKey";

        /// <summary>
        /// R_FILE_ALL_TAB_TEXT_KEY
        /// </summary>
        public const string R_FILE_ALL_TAB_TEXT_KEY = "FileAllTabTextKey";

        /// <summary>
        /// R_FILE_PERTYPE_TAB_TEXT_KEY
        /// </summary>
        public const string R_FILE_PERTYPE_TAB_TEXT_KEY = "FilePerTypeTextKey";

        /// <summary>
        /// R_FILE_ITEMS_TEXT_KEY
        /// </summary>
        public const string R_FILE_ITEMS_TEXT_KEY = "FileItemsTextkey";

        /// <summary>
        /// R_DOCUMENTS_KEY
        /// </summary>
        public const string R_DOCUMENTS_KEY = "DocumentsKey";

        /// <summary>
        /// R_FILE_TAKE_PICTURE_TEXT_KEY
        /// </summary>
        public const string R_FILE_TAKE_PICTURE_TEXT_KEY = "FileTakePictureTextKey";

        /// <summary>
        /// R_FILE_CAMERA_PERMISSION_TEXT_KEY
        /// </summary>
        public const string R_FILE_CAMERA_PERMISSION_TEXT_KEY = "FileCameraPermissionTextKey";

        /// <summary>
        /// R_FILE_STORAGE_PERMISSION_TEXT_KEY
        /// </summary>
        public const string R_FILE_STORAGE_PERMISSION_TEXT_KEY = "FileStoragePermissionTextKey";

        /// <summary>
        /// STR_CORRECT_TYPE_WARNING
        /// </summary>
        public const string R_CORRECT_TYPE_WARNING_KEY = "CorrectTypeWarningKey";

        /// <summary>
        /// R_FILE_TYPE_GROUP
        /// </summary>
        public const string R_FILE_TYPE_GROUP = "FileTypeGroup";

        /// <summary>
        /// R_IMAGES_KEY
        /// </summary>
        public const string R_IMAGES_KEY = "ImagesKey";

        /// <summary>
        /// R_ADD_HEADER_TITLE_KEY
        /// </summary>
        public const string R_ADD_HEADER_TITLE_KEY = "AddHeaderTitleKey";

        /// <summary>
        /// R_UPLOAD_ERROR_KEY
        /// </summary>
        public const string R_UPLOAD_ERROR_KEY = "UploadErrorKey";

        /// <summary>
        /// R_NEW_FILE_KEY
        /// </summary>
        public const string R_NEW_FILE_KEY = "NewFileKey";

        /// <summary>
        /// R_DOWNLOAD_ERROR_KEY
        /// </summary>
        public const string R_DOWNLOAD_ERROR_KEY = "DownloadErrorKey";

        /// <summary>
        /// R_NUMBER_OF_FILE_TEXT_KEY
        /// </summary>
        public const string R_NUMBER_OF_FILE_TEXT_KEY = "NumberOfFileTextKey";
        #endregion

        #region VIDEO CONSULT
        /// <summary>
        /// R_VIDEO_CONSULT_TODAY_DATE_LABEL_KEY
        /// </summary>
        public const string R_VIDEO_CONSULT_TODAY_DATE_LABEL_KEY = "VideoConsultTodaysDateLabelKey";

        /// <summary>
        /// R_VIDEO_CONSULT_ENTER_WAITING_ROOM
        /// </summary>
        public const string R_ENTER_WAITING_ROOM = "EnterWaitingRoom";

        /// <summary>
        /// R_DATE_MID_STRING_KEY
        /// </summary>
        public const string R_DATE_TIME_MID_STRING_KEY = "DateTimeMidStringKey";

        /// <summary>
        /// R_VIDEO_CONSULT_INFO_TITLE_KEY
        /// </summary>
        public const string R_VIDEO_CONSULT_INFO_TITLE_KEY = "VideoConsultInfoTitleKey";

        /// <summary>
        /// R_STARTING_VIDEO_CONSULT_TITLE_KEY
        /// </summary>
        public const string R_STARTING_VIDEO_CONSULT_TITLE_KEY = "StartingVideoConsultTitleKey";

        /// <summary>
        /// R_WAITING_FOR_JOIN_KEY
        /// </summary>
        public const string R_WAITING_FOR_JOIN_KEY = "WaitingForJoinKey";

        /// <summary>
        /// R_ERROR_WHILE_VIDEO_CALL_KEY
        /// </summary>
        public const string R_ERROR_WHILE_VIDEO_CALL_KEY = "ErrorWhileVideoCallKey";

        /// <summary>
        /// R_CAMERA_PERMISSION_KEY
        /// </summary>
        public const string R_CAMERA_PERMISSION_KEY = "CameraPermissionKey";

        /// <summary>
        /// R_UPLOADED_LABEL_TEXT_KEY
        /// </summary>
        public const string R_UPLOADED_LABEL_TEXT_KEY = "UploadedLabelTextKey";

        /// <summary>
        /// R_JOIN_NOW_TEXT_KEY
        /// </summary>
        public const string R_JOIN_NOW_TEXT_KEY = "JoinNowTextKey";

        /// <summary>
        /// R_REJECT_TEXT_KEY
        /// </summary>
        public const string R_REJECTED_TEXT_KEY = "RejectTextKey";

        /// <summary>
        /// R_SUBJECT_TEXT_KEY
        /// </summary>
        public const string R_SUBJECT_TEXT_KEY = "SubjectTextKey";

        /// <summary>
        /// R_COMPLETED_TEXT_KEY
        /// </summary>
        public const string R_COMPLETED_TEXT_KEY = "CompletedTextKey";

        /// <summary>
        /// R_ALERT_YES_KEY
        /// </summary>
        public const string R_ALERT_YES_KEY = "AlertYesKey";

        /// <summary>
        /// R_ALERT_NO_KEY
        /// </summary>
        public const string R_ALERT_NO_KEY = "AlertNoKey";

        /// <summary>
        /// R_ALERT_APPOINTMENT_CONFIRMATION_KEY
        /// </summary>
        public const string R_ALERT_APPOINTMENT_CONFIRMATION_KEY = "AlertAppointmentConfirmationKey";

        /// <summary>
        /// R_SNOOZE_TEXT_KEY
        /// </summary>
        public const string R_SNOOZE_TEXT_KEY = "SnoozeTextKey";

        /// <summary>
        /// R_IGNORE_TEXT_KEY
        /// </summary>
        public const string R_IGNORE_TEXT_KEY = "IgnoreTextKey";

        /// <summary>
        /// R_OPEN_TEXT_KEY
        /// </summary>
        public const string R_OPEN_TEXT_KEY = "OpenTextKey";

        /// <summary>
        /// R_REMINDERNOTIFICATION_TEXT_KEY
        /// </summary>
        public const string R_REMINDER_NOTIFICATION_TEXT_KEY = "ReminderNotificationTextKey";
        #endregion

        /// <summary>
        /// R_HISTORY_DETAIL_TITLE_TEXT_KEY
        /// </summary>
        public const string R_HISTORY_DETAIL_TITLE_TEXT_KEY = "HistoryDetailTitleTextKey";

        /// <summary>
        /// R_LOG_OUT_GROUP
        /// </summary>
        public const string R_LOG_OUT_GROUP = "LogOutGroup";

        /// <summary>
        /// R_LOG_OUT_TITLE_PAGE_KEY
        /// </summary>
        public const string R_LOG_OUT_TITLE_PAGE_KEY = "LogOutTitlePageKey";

        /// <summary>
        /// R_LOG_OUT_POP_UP_DESCRIPTION_KEY
        /// </summary>
        public const string R_LOG_OUT_POP_UP_DESCRIPTION_KEY = "LogOutPopUpDescriptionKey";

        /// <summary>
        /// R_LOG_OUT_CANCEL_KEY
        /// </summary>
        public const string R_LOG_OUT_CANCEL_KEY = "LogOutCancelKey";

        /// <summary>
        /// R_LOG_OUT_KEY
        /// </summary>
        public const string R_LOG_OUT_KEY = "LogOutKey";


        #endregion
    }
}
