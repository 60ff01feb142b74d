/*
 * Defines string constants that name the program's image assets and has no logic of its own.
 * Besides full resource paths and bare file names, some values are fragments (extensions,
 * prefixes, a suffix, extensionless words) that only name a file once joined with other text.
 * Several images appear twice, as a bare name and as the same name behind I_SVG_IMAGE_PRIFIX, and
 * a few constants share one value. Every member is a const, so referencing code has the text
 * compiled in, and a changed value only takes effect where that code is rebuilt.
 */
namespace TalmeDor.UK.Utilities
{
    /// <summary>
    /// Names of image assets. Values with the "TalmeDor.UK.Images." prefix are full resource paths;
    /// the rest are bare file names, so the two kinds are not interchangeable.
    /// </summary>
    public class ImageConstants
    {
        /// <summary>
        /// Extension with its leading dot, so it joins straight onto a base name: "Blank" + ".svg"
        /// gives "Blank.svg", the value of I_SVG_BLANK_IMAGE_PATH. I_PNG_IMAGE_TYPE has the same
        /// shape.
        /// </summary>
        public const string I_SVG_IMAGE_TYPE = ".svg";

        /// <summary>
        /// Bitmap logo, a different file from the vector I_LOGIN_LOGO.
        /// </summary>
        public const string I_LOGO_NAME = "Login_Logo.png";

        public const string I_IOS_LOGO_NAME = "SplashIcon.png";

        public const string I_LOGOUT_ICON = "Logout_Icon.png";
        public const string I_ATTACHMENT_VIDEO_ICON_SOURCE = "Icon_Video.png";
        public const string I_ATTACHMENT_PDF_ICON_SOURCE = "file_pdf.png";
        /// <summary>
        /// Bare PNG name, a different file from I_DEFAULT_PROFILE_ICON, which is a resource path to
        /// an SVG.
        /// </summary>
        public const string I_DEFAULT_PROFILE_PHOTO = "ProfilePhoto.png";
        public const string I_NO_MESSSAGES_ICON = "Icon_No_Messages.png";
        public const string I_MESSAGE_CHAT_ICON = "Message.svg";

        /// <summary>
        /// Prefix ending in "Obs" with no trailing dot or extension, so a usable path needs the
        /// rest of the file name and its extension appended.
        /// </summary>
        public const string I_OBSERVATION_DETAIL_IMAGE_PREFIX = "TalmeDor.UK.Images.Obs";
        /// <summary>
        /// Checked and unchecked checkbox and radio images come as pairs of resource paths, so
        /// changing state means swapping between the two values of a pair.
        /// </summary>
        public const string I_CHECKBOX_CHECKED = "TalmeDor.UK.Images.CheckBox_Checked_Icon.svg";
        public const string I_CHECKBOX_UNCHECKED = "TalmeDor.UK.Images.CheckBox_Unchecked_Icon.svg";
        public const string I_RADIO_CHECKED = "TalmeDor.UK.Images.Icon_RadioChecked.svg";
        public const string I_RADIO_UNCHECKED = "TalmeDor.UK.Images.Icon_RadioUnchecked.svg";
        public const string I_ENTRY_ICON_USERNAME = "Icon_Username.svg";
        public const string I_ENTRY_ICON_PASSWORD = "password_icon.svg";
        public const string I_ENTRY_ICON_EMAIL = "EMail.svg";
        public const string I_NO_NETWORK_IMAGE = "No_Internet_Icon.svg";
        public const string I_LOGIN_LOGO = "SRC_App_logo.svg";
        /// <summary>
        /// Bare forms of the tick and cancel images; I_SVG_CORRECT_TICK_IMAGE and
        /// I_SVG_CANCEL_TICK_IMAGE hold the same file names behind I_SVG_IMAGE_PRIFIX, so pick the
        /// form that matches how the name will be resolved.
        /// </summary>
        public const string I_CORRECT_TICK_IMAGE = "correct_icon.svg";
        public const string I_CANCEL_TICK_IMAGE = "cancel_icon.svg";
        public const string I_UPDATE_APP_ICON = "Update_Icon.svg";
        public const string I_RESTART_APP_ICON = "Restart_Icon.svg";
        public const string I_CONFIG_ICON = "Config_Icon.svg";

        public const string I_ACCORDION_ARROW_ICON = "AccordionArrow.svg";

        public const string I_DEFAULT_PROFILE_ICON = "TalmeDor.UK.Images.Avatar-empty.svg";

        public const string I_ICON_MORE_SVG = "Icon_More.svg";

        public const string I_SVG_BLANK_IMAGE_PATH = "Blank.svg";
        public const string I_OFFICIAL_ICON_PATH = "Official_Icon.svg";

        public const string I_SVG_ATTACHMENT_IMAGE_PATH = "Attachment-Add.svg";

        public const string I_NOTES_ICON = "NoteActive.svg";

        /// <summary>
        /// Resource path prefix that bare names are appended to, e.g. "TalmeDor.UK.Images." +
        /// "Blank.svg" gives the value of I_BLANK_SVG_IMAGE_CHECK.
        /// </summary>
        public const string I_SVG_IMAGE_PRIFIX = "TalmeDor.UK.Images.";
        /// <summary>
        /// Two variants of one navigation image, both resource paths, whereas I_ICON_MORE_SVG and
        /// I_MORE_OUTLINE_SVG_IMAGE are bare names of other files.
        /// </summary>
        public const string I_MORE_NAV_SVG_IMAGE = "TalmeDor.UK.Images.MoreNav.svg";
        public const string I_MORE_NAV_WHITE_BACKGROUND_SVG_IMAGE = "TalmeDor.UK.Images.MoreNav_WhiteBack.svg";
        public const string I_MORE_OUTLINE_SVG_IMAGE = "More-outlined.svg";
        public const string I_MOBILE_DEVICE_ICON = "iphone.svg";
        public const string I_BACK_ICON = "Back_Icon.svg";
        public const string I_BLANK_SVG_IMAGE_CHECK = "TalmeDor.UK.Images.Blank.svg";

        public const string I_DISABLE_LOGIN_ICON = "lock_icon.svg";
        /// <summary>
        /// "Face-id.svg" here and "FaceId.svg" in I_FACE_ID_SVG are different file names, as are
        /// "Touch-id.svg" and "FingerPrint.svg", so the two sets cannot stand in for each other.
        /// </summary>
        public const string I_FACE_ID_ICON = "Face-id.svg";
        public const string I_TOUCH_ID_ICON = "Touch-id.svg";

        public const string I_SVG_CORRECT_TICK_IMAGE = "TalmeDor.UK.Images.correct_icon.svg";
        public const string I_SVG_CANCEL_TICK_IMAGE = "TalmeDor.UK.Images.cancel_icon.svg";
        public const string I_SVG_SEARCH_IMAGE = "TalmeDor.UK.Images.Icon_Search.svg";

        public const string I_NO_PROVIDERS_FOUND_IMAGE = "no-provider-icon.svg";
        public const string I_NO_CHATS_FOUND_IMAGE = "no-chat-icon.svg";
        /// <summary>
        /// Resolves to DownloadIcon.svg, a different resource from I_DOWNLOAD_ICON
        /// (Download_Icon.svg); likewise I_PDF_ICON (PDFicon.svg) and I_PDF_FILE_ICON
        /// (PDF-icon.svg) are separate files.
        /// </summary>
        public const string I_DOWNLOAD_IMAGE = "TalmeDor.UK.Images.DownloadIcon.svg";
        public const string I_PDF_ICON = "TalmeDor.UK.Images.PDFicon.svg";
        public const string I_PNG_IMAGE_TYPE = ".png";
        /// <summary>
        /// Unselected and selected carousel indicators form a pair of resource paths.
        /// </summary>
        public const string I_CAROUSEL_UNSELECTED_SVG_IMAGE = "TalmeDor.UK.Images.unselected_circle.svg";
        public const string I_CAROUSEL_SELECTED_SVG_IMAGE = "TalmeDor.UK.Images.selected_circle.svg";

        //Numeric Keyboard Images
        public const string I_DIGIT_ONE_SVG = "1.svg";
        /// <summary>
        /// Each digit image is the digit followed by I_SVG_IMAGE_TYPE, e.g. 2 gives "2.svg", so a
        /// name built as digit + ".svg" matches these constants for 0 to 9.
        /// </summary>
        public const string I_DIGIT_TWO_SVG = "2.svg";
        public const string I_DIGIT_THREE_SVG = "3.svg";
        public const string I_DIGIT_FOUR_SVG = "4.svg";
        public const string I_DIGIT_FIVE_SVG = "5.svg";
        public const string I_DIGIT_SIX_SVG = "6.svg";
        public const string I_DIGIT_SEVEN_SVG = "7.svg";
        public const string I_DIGIT_EIGHT_SVG = "8.svg";
        public const string I_DIGIT_NINE_SVG = "9.svg";
        public const string I_DIGIT_ZERO_SVG = "0.svg";
        public const string I_FINGER_PRINT_SVG = "FingerPrint.svg";
        public const string I_FACE_ID_SVG = "FaceId.svg";
        public const string I_DELETE_SVG = "Delete.svg";

        /// <summary>
        /// Empty and filled variants of the pin code entry image, both bare names.
        /// </summary>
        public const string I_EMPTY_ENTRY_IMAGE = "Pincode_Empty.svg";
        public const string I_FILLED_ENTRY_IMAGE = "Pincode_Filled.svg";

        // Observation Constants
        public const string I_SVG_FILL_IMAGE__WITHOUT_PATH_PRIFIX = "Fill_";
        /// <summary>
        /// Equals I_SVG_IMAGE_PRIFIX + I_SVG_FILL_IMAGE__WITHOUT_PATH_PRIFIX ("TalmeDor.UK.Images."
        /// + "Fill_"), so the two must change together; neither has an extension, so the rest of
        /// the name and the extension follow "Fill_".
        /// </summary>
        public const string I_SVG_FILL_IMAGE_PRIFIX = "TalmeDor.UK.Images.Fill_";

        public const string I_GREEN_BG_COLOR_INDICATOR = "Green.svg";
        public const string I_RED_BG_COLOR_INDICATOR = "Red.svg";
        /// <summary>
        /// "Up", "Down" and "Icon_Trend" carry no extension, unlike the surrounding names, so on
        /// their own they are fragments rather than file names.
        /// </summary>
        public const string I_UP_INDICATOR = "Up";
        public const string I_DOWN_INDICATOR = "Down";
        public const string I_STABLE_INDICATOR = "StableOutOfRange.svg";
        public const string I_BASE_INDICATOR = "Icon_Trend";
        public const string I_MESSAGE_SEND_BUTTON_ICON = "Send-Icon-47x47.svg";


        public const string I_PROGRESSBAR_ICON = "TalmeDor.UK.Images.progressbar.svg";
        public const string I_PROGRESSBAR_WHITE_ICON = "TalmeDor.UK.Images.Slider_Oval_Icon.svg";
        public const string I_QUESTIONNAIRE_INFO_ICON = "info_icon.svg";
        public const string I_DEFAULT_APPOINTMENT_ICON = "Badge-calendar.svg";
        public const string I_VIDEO_APPOINTMENT_ICON = "Video-consult.svg";

        public const string I_ICON_VIDEO_CIRCLE = "Video-Circle-Blue.svg";

        /// <summary>
        /// Camera and microphone each have a normal, a disabled and an inactive image, and the
        /// speaker has a normal and a muted one, all as bare names.
        /// </summary>
        public const string I_VIDEO_CALL_ICON_SVG = "Icon_call.svg";
        public const string I_VIDEO_CALL_CANCEL_ICON_SVG = "Icon_cancel.svg";
        public const string I_VIDEO_CAMERA_ICON_SVG = "Icon_VideoCamera.svg";
        public const string I_MICROPHONE_ICON_SVG = "Icon_Microphone.svg";
        public const string I_SPEAKER_SVG = "Speaker.svg";
        public const string I_SPEAKER_MUTE_SVG = "Speaker-mute.svg";
        public const string I_VIDEO_CAMERA_DISABLE_ICON_SVG = "Icon_CameraDisabled.svg";
        public const string I_MICROPHONE_DISABLE_ICON_SVG = "Icon_MicrophoneDisabled.svg";
        public const string I_VIDEO_INACTIVE_SVG = "Icon_VideoInactive.svg";
        public const string I_MICROPHONE_INACTIVE_SVG = "Icon_MicrophoneInactive.svg";

        //Post-Login
        public const string I_SEARCH_ICON_WITH_NO_EXTENSION = "search";
        /// <summary>
        /// The search constant just above holds only "search" with no extension, so it names a file
        /// only once one is appended.
        /// </summary>
        public const string I_NOTIFICATION_ICON = "TalmeDor.UK.Images.Notification_Icon.svg";
        public const string I_TIME_ICON = "TalmeDor.UK.Images.Time_Icon.svg";
        public const string I_NO_NOTIFICATIONS_ICON = "TalmeDor.UK.Images.Night_Icon.svg";
        public const string I_START_QUESTIONNAIRE_ICON = "Start_Questionnaire_Icon.svg";
        public const string I_DONE_QUESTIONNAIRE_ICON = "Icon_Complete.svg";
        public const string I_MEDICATION_ICON = "Garmenex_Black_Icon.svg";
        public const string I_UNAUTHORIZED_ICON = "Unauthorised.svg";
        /// <summary>
        /// Add and close vital images form a pair of resource paths.
        /// </summary>
        public const string I_ADD_VITAL_ICON_SVG = "TalmeDor.UK.Images.AddVitalIcon.svg";
        public const string I_CLOSE_VITAL_ICON_SVG = "TalmeDor.UK.Images.CloseVitalIcon.svg";

        public const string I_SYNC_ICON_SVG = "Sync-Icon.svg";
        public const string I_SAVE_CONFIRM_ICON_SVG = "SaveConfirm.svg";
        public const string I_CLOSE_DARK_ICON_SVG = "Close_Dark.svg";
        /// <summary>
        /// Holds Spinner.svg, not a search image; the resource path of the search image is
        /// I_SVG_SEARCH_IMAGE.
        /// </summary>
        public const string I_SEARCH_ICON_SVG = "Spinner.svg";

        public const string I_MOOD_HAPPY_SVG = "TalmeDor.UK.Images.Happy.svg";
        public const string I_MOOD_JUST_OK_SVG = "TalmeDor.UK.Images.JustOK.svg";
        public const string I_MOOD_NOT_OK_SVG = "TalmeDor.UK.Images.NotOK.svg";
        public const string I_PREVIOUS_ARROW_SVG = "PreviousArrow.svg";
        public const string I_NEXT_ARROW_SVG = "NextArrow.svg";
        public const string I_SHARE_IMAGE_PATH = "TalmeDor.UK.Images.share.svg";
        public const string I_CAMERA_FILE_IMAGE_PATH = "TalmeDor.UK.Images.CameraFile.svg";
        public const string I_TRASH_CAN_IMAGE_PATH = "TalmeDor.UK.Images.Icon_TrashCan.svg";
        public const string I_UPLOAD_IMAGE_PATH = "TalmeDor.UK.Images.Icon_UploadImage.svg";

        //education
        public const string I_EDU_COMPOSITION_IMAGE_PATH = "TalmeDor.UK.Images.Edu-comp.svg";
        /// <summary>
        /// Education images are resource paths, one each for composition, document, text, URL and
        /// video.
        /// </summary>
        public const string I_EDU_DOCUMENT_IMAGE_PATH = "TalmeDor.UK.Images.Edu-doc.svg";
        public const string I_EDU_TEXT_IMAGE_PATH = "TalmeDor.UK.Images.Edu-text.svg";
        public const string I_EDU_URL_IMAGE_PATH = "TalmeDor.UK.Images.Edu-url.svg";
        public const string I_EDU_VIDEO_IMAGE_PATH = "TalmeDor.UK.Images.Edu-video.svg";

        public const string I_NO_DIARY_INACTIVE_GRAY_IMAGE_PATH = "NoDiary_Inactive.svg";
        public const string I_RESULT_SVG = "no-results-icon.svg";
        public const string I_NO_MEDICAL_DRUG_PILL_ICON = "NoMedical_Drug_Pill_Icon.svg";
        public const string I_NO_EDUCATION_SVG = "Icon_NoEducation.svg";
        public const string I_NO_TODOS_ICON_SVG = "No_Todos_Icon.svg";
        public const string I_NO_APPOINMENT_ICON = "NoAppoinment_Icon.svg";
        public const string I_NO_DEVICE_ICON = "No-device-icon.svg";

        public const string I_HOME_ICON_SVG = "Home.svg";
        public const string I_ABOUT_PAGE_LOGO = "TalmeDor.UK.Images.Engage-logo-blue.svg";
        public const string I_NO_FILES_ICON = "No-files-icon.svg";
        /// <summary>
        /// Holds the same file as I_NO_TODOS_ICON_SVG, not No-device-icon.svg from
        /// I_NO_DEVICE_ICON, so these two similar names resolve to different images.
        /// </summary>
        public const string I_NO_DEVICES_ICON_SVG = "No_Todos_Icon.svg";

        public const string I_MI_SCALE_ICON_SVG = "Mi_scale_Icon.svg";
        /// <summary>
        /// Named _SVG but holds a PNG name, as does I_A6_BT_ICON_SVG; go by the extension in the
        /// value, not the constant's name.
        /// </summary>
        public const string I_MIBCS_ICON_SVG = "MIBCS_Icon.png";
        public const string I_01319_ICON_SVG = "01319_Icon.svg";
        public const string I_BEURER_GL50EVO_ICON_SVG = "Beurer_GL50EVO_Icon.svg";
        public const string I_CONTOUR780_ICON_SVG = "Contour780_Icon.svg";
        public const string I_A6_BT_ICON_SVG = "A6_BT_Icon.png";
        public const string I_BM57_ICON_SVG = "BM57_Icon.svg";
        /// <summary>
        /// Suffix with no base name: "A6_BT" + "_Icon.png" gives I_A6_BT_ICON_SVG and "MIBCS" +
        /// "_Icon.png" gives I_MIBCS_ICON_SVG, but the .svg device icons such as BM57_Icon.svg
        /// cannot be built from this suffix.
        /// </summary>
        public const string I_DEVICE_TYPE_SUFFIX_ICON_SVG = "_Icon.png";

        public const string I_BLUETOOTH_BLUE_ICON_SVG = "Bluetooth-blue-icon.svg";
        public const string I_ERROR_BLUE_SVG = "Error-blue.svg";
        public const string I_WIFI_GREY_SVG = "Wifi-grey.svg";
        public const string I_DEVICE_SUCCESS_ICON_SVG = "TalmeDor.UK.Images.Device-success.svg";
        public const string I_WEIGHT_MACHINE_ICON_SVG = "Weight-machine-icon.svg";
        public const string I_STATUS_GREY_SVG = "Status-grey.svg";
        public const string I_STATUS_GREEN_SVG = "Status-green.svg";

        /// <summary>
        /// Same resource path as I_EDU_TEXT_IMAGE_PATH, so both constants resolve to one image.
        /// </summary>
        public const string I_CARE_NETWORK_IMAGE_PATH = "TalmeDor.UK.Images.Edu-text.svg";

        /// <summary>
        /// File-type icons follow as resource paths: DOC, IMG, PDF and XLS each have one, and
        /// I_DEFAULT_ATTACHMENT_ICON points at No-extension-icon.svg.
        /// </summary>
        public const string I_FILES_ICON = "TalmeDor.UK.Images.Files-icon.svg";
        public const string I_FILES_CIRCLE_ICON = "TalmeDor.UK.Images.Files-Circle.svg";
        public const string I_DOC_ICON = "TalmeDor.UK.Images.DOC-icon.svg";
        public const string I_IMG_ICON = "TalmeDor.UK.Images.IMG-icon.svg";
        public const string I_PDF_FILE_ICON = "TalmeDor.UK.Images.PDF-icon.svg";
        public const string I_XLS_ICON = "TalmeDor.UK.Images.XLS-icon.svg";
        public const string I_DOWNLOAD_ICON = "TalmeDor.UK.Images.Download_Icon.svg";
        public const string I_DEFAULT_ATTACHMENT_ICON = "TalmeDor.UK.Images.No-extension-icon.svg";
        /// <summary>
        /// Empty public constructor; instances hold no state, since every member is a const reached
        /// through the type name.
        /// </summary>
        public ImageConstants()
        {
        }
    }
}
