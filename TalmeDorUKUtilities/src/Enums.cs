/*
 * Groups the program's named constants as enums nested in one class, so callers write Enums.Pages,
 * Enums.ErrorCodes and so on. The enums hold no logic. They are read through casts, comparisons
 * and the ToEnum string parser in ExtensionsMethods. Enums without explicit values number their
 * members from 0 in declaration order, so inserting or reordering a member changes the number of
 * every later one, and of anything stored or sent as an int. Enums that start at 1 have no member
 * for 0, which is the value of default(T) and of a failed ToEnum parse.
 */
using System;
using System.Collections.Generic;

namespace TalmeDor.UK.Utilities
{
    /// <summary>
    /// Holds no fields. Its enums are nested types, reached through the class name and usable
    /// without creating an instance.
    /// </summary>
    public class Enums
    {
        public Enums()
        {
        }

        /// <summary>
        /// Starts at 1, so default(ActivityAssignedFrom) and a failed ToEnum parse give 0. That
        /// value is neither Default nor Notifications, and Enum.IsDefined reports false for it.
        /// </summary>
        public enum ActivityAssignedFrom
        {
            Default = 1,
            Notifications = 2
        }

        public enum AnimationDirection
        {
            Left,
            Right
        }

        /// <summary>
        /// Values 0 to 3 follow declaration order, so Startup is the default, and a stage inserted
        /// between two others shifts the numbers of every stage after it.
        /// </summary>
        public enum AppLaunchStatus
        {
            Startup,
            BeforeLogin,
            AfterLogin,
            AfterDashboard
        }

        /// <summary>
        /// Values are explicit, so members can be moved without renumbering. NotSupported is 0 and
        /// is what default and a failed ToEnum give. All = 7 shares the number range of the real
        /// statuses, and Completed (8) and Invited (9) follow it.
        /// </summary>
        public enum AppointmentStatus
        {
            NotSupported = 0,
            Scheduled = 1,
            Cancelled = 2,
            NoShow = 3,
            Finished = 4,
            Active = 5,
            Present = 6,
            All = 7,
            Completed = 8,
            Invited = 9
        }

        /// <summary>
        /// Text is 0, so an unset or unparsed appointment type reads as Text.
        /// </summary>
        public enum AppointmentTypes
        {
            Text = 0,
            Video = 1
        }

        /// <summary>
        /// Lowercase names mirror file extensions. ToEnum ignores case by default, so "PDF" or
        /// "Pdf" parses to pdf (5). Text with a leading dot, as in ".pdf", fails to parse and
        /// yields 0, which has no member. jpg and jpeg are separate values, 1 and 4.
        /// </summary>
        public enum AttachmentExtensions
        {
            jpg = 1,
            png = 2,
            gif = 3,
            jpeg = 4,
            pdf = 5,
            doc = 6,
            mp4 = 7,
            txt = 8,
            bmp = 9,
            docx = 10,
            xlsx = 11,
            xls = 12,
            ico = 13
        }

        /// <summary>
        /// Basic is 0, so default(AuthorizationType) is Basic, not Bearer.
        /// </summary>
        public enum AuthorizationType
        {
            Basic = 0,
            Bearer = 1
        }

        /// <summary>
        /// Explicit values 1 to 7; 0 names no member.
        /// </summary>
        public enum ChartDataFor
        {
            DashboardChart = 1,
            DetailsChart = 2,
            AddObservation = 3,
            ResultChartList = 4,
            DashboardSliderList = 5,
            SyncToServer = 6,
            DeletedObservations = 7
        }

        /// <summary>
        /// ChatStatus and ChatType both start at 1, so 0 names no member in either.
        /// </summary>
        public enum ChatStatus
        {
            Sent = 1,
            Received = 2
        }

        public enum ChatType
        {
            Messages = 1,
            File = 2,
            Image = 3
        }

        public enum CodeType
        {
            Official = 0,
            Self = 1
        }

        public enum CommunicationCategory
        {
            WorkItem = 0,
            Message = 1
        }

        /// <summary>
        /// Values run 0 to 3. GrantingRevoking is 3, numerically Granting | Revoking. The enum
        /// carries no [Flags] attribute, so 3 prints as the single name GrantingRevoking.
        /// </summary>
        public enum ConsentActions
        {
            None,
            Granting,
            Revoking,
            GrantingRevoking
        }

        /// <summary>
        /// Open is 1; 0 lies outside the enum.
        /// </summary>
        public enum ConsentStatus
        {
            Open = 1,
            Granted = 2,
            Revoked = 3
        }

        /// <summary>
        /// Explicit values 1 to 9, so a new type appended as 10 leaves existing numbers intact. 0
        /// names no member.
        /// </summary>
        public enum ContentItemTypes
        {
            Text = 1,
            Video = 2,
            URL = 3,
            Document = 4,
            Composition = 5,
            Custom = 6,
            QuestionnaireURL = 7,
            URLFollowOnActivity = 8,
            VideoList = 9
        }

        /// <summary>
        /// ServiceAndPage is 3, numerically Service (1) | Page (2). Without [Flags] it still prints
        /// as its own name.
        /// </summary>
        public enum DButtonCommandType
        {
            Default,
            Service,
            Page,
            ServiceAndPage
        }

        public enum DashboardViewType
        {
            Carousel,
            Tiles,
            List,
            One
        }

        /// <summary>
        /// Forty-five members numbered 0 to 44 by position, with Default at 0. Inserting one in the
        /// middle renumbers every later member.
        /// </summary>
        public enum DataSyncFor
        {
            Default,
            Setting,
            Languages,
            LocalizationResource,
            Patient,
            MenuItems,
            Provider,
            ObservationMetadata,
            ObservationData,
            Steps,
            HeartRate,
            Tasks,
            Chat,
            DynamicPage,
            ShowExplanationQuestionnaire,
            Appointments,
            Mediciens,
            UserMedication,
            Group,
            PatientsConsentData,
            TextTranslations,
            TimeUnits,
            Diary,
            ChatConversation,
            NotificationEducationContent,
            DefaultEducationContents,
            DefaultEducationContentURLs,
            PushNotificationRegister,
            PatientTarget,
            PrivacyMessageSetting,
            HiddenMenus,
            CareNetworks,
            CareNetwork,
            PushNotification,
            Files,
            TokenMaster,
            Organisations,
            Leaflets,
            DataUpload,
            GetEducationPageContent,
            NAS,
            PostDynamicPageData,
            RefreshData,
            SaveGetUserBearerToken,
            SetUserMessageAsViewed
        }

        /// <summary>
        /// ToString returns the member name, for example "ShortDateFormatKey" for value 2.
        /// </summary>
        public enum DateFormat
        {
            DefaultDateFormatKey,
            LongDateFormatKey,
            ShortDateFormatKey,
            CustomDateFormatKey
        }
        public enum DateTimeType
        {
            DateTime,
            Date,
            Time
        }

        /// <summary>
        /// Shares the names Scaning, Pairing and Syncing with DeviceFlows, but the numbers differ
        /// (0, 1, 2 here; 1, 4, 7 there). Converting between the two therefore has to go by name,
        /// not by cast.
        /// </summary>
        public enum DeviceAction
        {
            Scaning,
            Pairing,
            Syncing
        }

        /// <summary>
        /// After Initializing (0), members come in groups of three per action (in progress,
        /// success, failed): Scaning 1 to 3, Pairing 4 to 6, Syncing 7 to 9.
        /// </summary>
        public enum DeviceFlows
        {
            Initializing,
            Scaning,
            ScaningSuccess,
            ScaningFailed,
            Pairing,
            PairingSuccess,
            PairingFailed,
            Syncing,
            SyncingSuccess,
            SyncingFailed
        }

        public enum DiaryMoods 
        {
            Default, //0
            Happy,   //1
            JustOK,  //2
            Unhappy  //3
        }

        /// <summary>
        /// Holds the same two views as DiaryTab but starts at 1. A direct cast maps
        /// DiaryStatus.TimeLine (1) to DiaryTab.DayView (1), and DayVew (2) to no DiaryTab member.
        /// </summary>
        public enum DiaryStatus
        {
            TimeLine = 1,
            DayVew = 2
        }

        public enum DiaryTab
        {
            TimeLine,
            DayView
        }

        public enum DynamicButtonType
        {
            Default,
            Main
        }

        /// <summary>
        /// Twenty-seven members numbered 0 to 26 by position, mixing control kinds with data kinds
        /// such as String, Numeric and Bool. None is 20, not 0, so default(DynamicControls) and a
        /// failed ToEnum give Label.
        /// </summary>
        public enum DynamicControls
        {
            Label,
            Entry,
            Button,
            SingleSelect,
            MultiSelect,
            DatePicker,
            TimePicker,
            WebView,
            String,
            Text,
            RichText,
            Numeric,
            Date,
            Time,
            Options,
            Boolset,
            Slidebar,
            Bool,
            PictureOptions,
            Editor,
            None,
            DateTimePicker,
            DateTime,
            Relation,
            MultiSelectRelation,
            Locator,
            FlowSubmit
        }

        /// <summary>
        /// Two blocks of numbers: 0–22 and 901–937. NoError is 0, so default(ErrorCodes) and a
        /// failed ToEnum parse both read as "no error".
        /// </summary>
        public enum ErrorCodes 
        {
            NoError = 0,
            UnAuthorized=1,
            UserNotFound = 2,
            ErrorWhileRetrievingRecords = 3,
            ErrorWhileInsertingRecords = 4,
            ErrorWhileUpdatingRecords=5,
            ErrorWhilePostRecords = 6,
            ErrorWhileDeletingRecords=7,
            ErrorWhileDataSynchroniztion=8,
            SecureStorageError = 9, 
            BadRequest = 10,
            NotFound = 11,
            StandardErrors = 12,
            ConnectFailure = 13,
            MismatchError = 14,
            DuplicateRecord = 15,
            NullServiceResponse=16,
            SMSAuthentication=17,
            Pincode=18,
            /// <summary>
            /// PasswordExpired is 19 here, while ErrorConstants.PASSWORD_EXPIRED_ERROR is 410.
            /// Casting 410 to ErrorCodes gives an unnamed value.
            /// </summary>
            PasswordExpired = 19,
            ErrorWhileHttpGET=20,
            ErrorWhileHttpPost = 21,
            ErrorWhileHttpPatch = 22,
            
            /// <summary>
            /// Values 901 to 903 coincide with ErrorConstants INPUT_ERROR, FAILED_TO_CHANGE and
            /// PINCODE_MISMATCH_ERROR, so casting those ints picks InputError, OK and Error.
            /// ErrorConstants.STANDARD_ERROR (900) has no member here.
            /// </summary>
            InputError = 901,
            OK = 902,
            Error = 903,
            InvalidCredentials = 904,
            InSecurePassword = 905,
            SameOldPassword = 906,
            UpdateAvailable = 907,
            InternalServerError = 908,
            TokenExpired = 909,
            TokenRevoked = 910,
            TokenFailed = 911,
            InvalidToken = 912,
            ErrorWhileConvertingImage = 913,
            ErrorWhileConvertingMessageDatetime = 914,
            NoInternetConnection = 915,
            SyncInProgress = 916,
            NotSupportedQuestionnaire = 917,
            MultipleDevices = 918,
            /// <summary>
            /// Scaning and Pairing share names with DeviceAction and DeviceFlows members but carry
            /// unrelated numbers (919, 920).
            /// </summary>
            Scaning = 919,
            Pairing = 920,
            NoDeviceFound = 921,
            AccountDiasbledRetryLimitReached = 922,
            AccountLocked = 923,
            BlockedUser = 924,
            CompoundErrorCode = 925,
            GenericErrorCode = 926,
            ValidationFieldErrorCode = 927,
            DataSynchronisationMissing = 928,
            EnvironmentNotAllowed = 929,
            IncorrectSecurityAnswer = 930,
            InvalidRequest = 931,
            InvalidServiceCallError = 932,
            InvalidRefreshToken = 933,
            RefreshTokenRequired = 934,
            NoSettingsData = 935,
            VHSRESOURCE_ERROR = 936,
            WrongPinCode = 937
        }
        /// <summary>
        /// All is 0, so it is the default.
        /// </summary>
        public enum FileStatus
        {
            All = 0,
            PerType = 1,
            FileType =2
        }

        /// <summary>
        /// The lowercase member center is 0 and the default. ToEnum matches "Center" only because
        /// ignoreCase defaults to true. The trailing comma after Start adds no member.
        /// </summary>
        public enum GradientPosition
        {
            center,
            End,
            Start,
        }

        /// <summary>
        /// Explicit values 1 to 5; 0 names no member.
        /// </summary>
        public enum GraphType
        {
            Line = 1,
            Bar = 2,
            Circular = 3,
            Spline = 4,
            Slider = 5
        }

        /// <summary>
        /// Active is 1 and Inactive 2, so default(GroupType) is neither.
        /// </summary>
        public enum GroupType
        {
            Active = 1,
            Inactive = 2,
        }
        
        public enum HierarchyLevel
        {
            Level0,
            Level1,
            Level2
        }

        public enum HttpContentType
        {
            Json,
            FormEncoded
        }


        /// <summary>
        /// All is 0, so an unset or unparsed status reads as All.
        /// </summary>
        public enum MedicationStatus
        {
            All = 0,
            Active = 1,
            Tools = 2,
            History = 3
        }

        public enum MenuActionLocation
        {
            Default,
            Header,
            Content,
            Footer,
            Floating,
            TopRight
        }

        public enum NotificationType
        {
            APN,
            FCM
        }

        public enum NullableDatePicker
        {
            StartDate,          
            EndDate,
            PrescriptionDate
        }

        /// <summary>
        /// Numbered differently from ObservationType. Blood pressure is split into 1 and 2, and
        /// glucose into 5 to 11. A direct cast of Weight (3) to ObservationType gives HbA1c (3), so
        /// mapping between the two must go by name or by table.
        /// </summary>
        public enum ObservationIdentifier
        {
            NotSupported = 0,
            BPSystolic = 1,
            BPDiastolic = 2,
            Weight = 3,
            HbA1c = 4,
            GlucoseFasting = 5,
            BloodGlucoseAfterBreakfast = 6,
            BloodGlucoseBeforeLunch = 7,
            BloodGlucoseAfterLunch = 8,
            BloodGlucoseBeforeDiner = 9,
            BloodGlucoseAfterDiner = 10,
            BloodGlucoseBeforeBed = 11,
            Steps = 12,
            Height = 13,
            HeartRate = 14,
            BMI = 15
        }

        public enum ObservationReadingType
        {
            Default,  //0
            Minimum,  //1
            Maximum,  //2
            Mean,     //3
            Median    //4
        }

        /// <summary>
        /// Length (7), Tasks (10) and OxygenSaturation (11) have no counterpart in
        /// ObservationIdentifier. BloodGlucose (4) stands for the seven glucose identifiers there.
        /// </summary>
        public enum ObservationType
        {
            NotSupported = 0,
            BloodPressure = 1,
            Weight = 2,
            HbA1c = 3,
            BloodGlucose = 4,
            Steps = 5,
            Height = 6,
            Length = 7,
            HeartRate = 8,
            BMI = 9,
            Tasks = 10,
            OxygenSaturation = 11
        }

        /// <summary>
        /// Seventy-three members numbered 0 to 72 by position. The trailing comments must be kept
        /// in step if members move. None is 69, not 0, so default(Pages) and a failed ToEnum give
        /// InitializationPage.
        /// </summary>
        public enum Pages
        {
            InitializationPage,             // 0
            AddDataPage,                    // 1
            AppoinmentsPage,                // 2
            AddObservationPage,             // 3
            BaseKeyPadPage,                 // 4
            PasscodeLoginPadPage,           // 5
            ChatDetailPage,                 // 6
            ChatListPage,                   // 7
            CreateObservationPage,          // 8
            DashboardPage,                  // 9
            DynamicPage,                    // 10
            EducationContentPage,           // 11
            EnterWaitingRoomPage,           // 12
            ForgotPasswordPage,             // 13 
            InformedConsentPage,            // 14
            LabResultsPage,                 // 15
            LanguageSelectionPage,          // 16
            LoginPage,                      // 17
            MasterPage,                     // 18
            MeasurementDetailsPage,         // 19
            MoreOptionPage,                 // 20
            NewPasswordPage,                // 21
            NoNetworkPage,                  // 22
            ProviderListPopupPage,          // 23
            QuestionnaireDonePage,          // 24
            QuestionnairePage,              // 25
            RestartAppPage,                 // 26
            ResultPage,                     // 27
            ServerUrl,                      // 28
            SetNewPasswordPage,             // 29
            ShowExplanationPage,            // 30
            StaticContentPage,              // 31
            TasksListPage,                  // 32
            TasksPage,                      // 33
            UpdateAppPage,                  // 34
            UserProfilePage,                // 35
            UserRegistrationPage,           // 36
            VideoConsultInfoPage,           // 37
            DashboardMeasurementPage,       // 38
            DynamicPageGroup,               // 39
            MedicationAddEditPage,          // 40
            UnknownCertificatePage,         // 41
            MedicationDetailPage,           // 42
            AccountInformationPage,         // 43
            DiaryPage,                      // 44
            LogoutMenuGroup,                // 45
            DeviceListPage,                 // 46
            CareNetworksPage,               // 47
            CareNetworkPage,                // 48
            CareNetworkVIPPViewerPage,      // 49
            FilesPage,                      // 50
            FileAddEditPage,                // 51
            DeviceDetailPage,               // 52
            AppointmentListView,            // 53
            CYVIVANGradientBackgroundView,      // 54
            ChatListView,                   // 55
            EducationListView,              // 56
            MedicationListView,             // 57
            SliderListView,                 // 58
            TasksListView,                  // 59
            MenuListView,                   // 60
            AddObservationButtonView,       // 61
            ContentView,                    // 62
            MedicineListPage,               // 63
            ObservationSliderListView,      // 64
            DevicePairingPage,              // 65
            ConfigMismatchPage,             // 66
            CareNetworksView,               // 67
            FilesListView,                  // 68
            None,                           // 69
            ImmunisationListView,           // 70
            UserProfileView,                // 71
            VideoCallStatus                 // 72
        }

        /// <summary>
        /// APPLE is 1 and GOOGLE 2, while NotificationType has APN 0 and FCM 1. A direct cast from
        /// NotificationType.FCM (1) therefore gives APPLE, and APN (0) gives no member.
        /// </summary>
        public enum PushNotificationServerType
        {
            APPLE = 1,
            GOOGLE = 2,
            WINDOWS = 3,
            MTN = 4
        }

        public enum QuestionnaireAction
        {
            StartQuestionnaire,
            Next,
            Previous,
            Close,
            Finish,
            Done
        }

        public enum QuestionnaireID
        {
            InstructionText,
            FinishQuestionnaire
        }

        public enum RangeType
        {
            Absolute,
            Normal,
            Target
        }

        /// <summary>
        /// Runs from largest to smallest, 0 to 9, so a higher number means a smaller size. Logo at
        /// 10 and the named sizes from 11 on sit outside that scale.
        /// </summary>
        public enum SVGImageSize
        {
            XXXLarge = 0,
            XXLarge = 1,
            XLarge = 2,
            Large = 3,
            Medium = 4,
            Default = 5,
            Small = 6,
            XSmall = 7,
            Micro = 8,
            Tiny = 9,

            Logo = 10,
            CommonSize = 11,
            IconSize = 12,
            LandingPageSize = 13,
            OtherSettingsNotesOrBankDetailsIconSize = 14,
            /// <summary>
            /// Names of the form Size_N do not carry N as their value: Size_16 is 15 and Size_250
            /// is 18. Convert them by name, not by casting N.
            /// </summary>
            Size_16 = 15,
            Size_20 = 16,
            Size_30 = 17,
            Size_250 = 18
        }

        /// <summary>
        /// Duplicate is 0, so default(SecureStoreStatus) and a failed ToEnum parse both read as
        /// Duplicate rather than Failed.
        /// </summary>
        public enum SecureStoreStatus
        {
            Duplicate = 0,
            Found = 1,
            NotFound = 2,
            Success = 3,
            Failed = 4,
            EmptyKey = 5,
            EmptyValue = 6
        }

        /// <summary>
        /// Twenty members numbered 0 to 19 by position. None is 4, so default(ServiceSyncGroups) is
        /// SyncFromServerGroup.
        /// </summary>
        public enum ServiceSyncGroups
        {
            SyncFromServerGroup,
            SyncToServerGroup,
            SyncFromDeviceGroup,
            Both,
            None,
            ALL_DATA,
            ClearNotificationForPage,
            DashboardPageSyncGroup,
            DashboardPageSyncJobGroup,
            FullSyncForPatient,
            InformedConsentConfigService,
            MenuGroup,
            NewChatMessages,
            QuestionaireSync,
            SettingsGroup,
            Sync,
            TodayAll,
            Todo,
            UpdateOnlySync,
            VideoCallingSync
        }

        public enum SupportedAttachmentType
        {
            Image = 1,
            Document = 2
        }

        /// <summary>
        /// SupportedDevice and SupportedDevices hold the same numbers 7 to 12 in the same order
        /// under different names. A cast maps MiScale2 (7) to MIBCS (7), whereas ToEnum by name
        /// carries over only BeurerBM57 and BeurerGL50Evo. 0 names no member in either.
        /// </summary>
        public enum SupportedDevice
        {
            MiScale2 = 7,
            MicrolifeA6BT = 8,
            MedisanaBS444 = 9,
            BeurerBM57 = 10,
            BeurerGL50Evo = 11,
            ContourNextOne = 12
        }

        public enum SupportedDevices
        {
            MIBCS = 7,
            A6_BT = 8,
            Medisana = 9,
            BeurerBM57 = 10,
            BeurerGL50Evo = 11,
            Contour = 12
        }

        /// <summary>
        /// Twenty members numbered 0 to 19. Default is 9, so default(SvgImageColor) and a failed
        /// ToEnum give LightGrayColor, not Default.
        /// </summary>
        public enum SvgImageColor
        {
            LightGrayColor,
            DarkGaryColor,
            BlackColor,
            WhiteColor,
            RedColor,
            BlueColor,
            GreenColor,
            OffWhiteTintColor,
            TransparentColor,
            Default,
            Dark,
            BACKGROUND,
            HighlightColor,
            Inverted,
            LightPrimaryPrimary,
            LightShadeColor,
            Primary,
            PrimaryText,
            SecondaryIconColor,
            iconColor
        }

        public enum SyncStatus
        {
            Pending,        // 0
            InProgress,     // 1
            Done,           // 2
            Failed,         // 3
        }

        public enum SyncTimes
        {
            DoNotCall,		// 0
            FirstTimeOnly,	// 1
            FirstAndRestTime,	// 2
            RestTimeOnly		// 3
        }

        /// <summary>
        /// Starts at 1, unlike SyncTimes, which starts at 0; 0 names no SyncTypes member.
        /// </summary>
        public enum SyncTypes
        {
            AllAsync = 1,
            FirstAsyncRestSync = 2,
            FirstSyncRestAsync = 3,
            AllSync = 4
        }

        /// <summary>
        /// Explicit values 1 to 5, with Read (5) after Deleted (4). 0 names no member.
        /// </summary>
        public enum TaskStatus
        {
            Open = 1,
            Closed = 2,
            InProgress = 3,
            Deleted = 4,
            Read = 5
        }

        /// <summary>
        /// Explicit values 1 to 5; 0 names no member.
        /// </summary>
        public enum TaskTypes
        {
            Communication = 1,
            ContentItem = 2,
            Recommendation = 3,
            Appointment = 4,
            WFIActivity = 5
        }

        public enum TopValueType
        {
            Current,
            Goal,
            BMI
        }

        public enum UpdateUserDataFor
        {
            LoginDateTime,
            SMSEnteredDateTime,
            PasscodeSetDateTime
        }

        public enum UserAuthenticationStatus
        {
            Login,
            PincodeLogin
        }

        /// <summary>
        /// Unknown is last (3), so default(UserPhotoOperation) and a failed ToEnum give Get, not
        /// Unknown.
        /// </summary>
        public enum UserPhotoOperation
        {
            Get,
            Upload,
            Delete,
            Unknown
        }

        /// <summary>
        /// AllTypes is 0 and therefore the default. The other eight types are 1 to 8 by position.
        /// </summary>
        public enum UserType
        {
            AllTypes,
            Patient,
            Professional,
            Organization,
            GroupMember,
            SST_Member,
            Clinical_Specialist,
            NHSProvider,
            Prescriber
        }


        /// <summary>
        /// Auto (0) and Manual (1) come first. The units follow from Milliseconds (2) up to Years
        /// (9), so their numeric order matches increasing unit length.
        /// </summary>
        public enum CYVIVAN_DateTimeIntervalType
        {
            Auto,
            Manual,
            Milliseconds,
            Seconds,
            Minutes,
            Hours,
            Days,
            Weeks,
            Months,
            Years
        }

        /// <summary>
        /// None is 0, so an unset validation type means no validation member is chosen.
        /// </summary>
        public enum ValidationType
        {
            None,
            IsRequired,
            ValidationRegxString,
            ValidationRange,
            Numeric,
            PhoneNumber,
            MinimumLength,
            Decimal,
            NotToday,
            IfHasValue
        }

        public enum VidyoCallAction
        {
            VidyoCallActionConnect, // 0
            VidyoCallActionDisconnect // 1
        }

        /// <summary>
        /// None is 0. The four connector states are 1 to 4, so an unset value is distinct from
        /// Disconnected.
        /// </summary>
        public enum VidyoConnectorState
        {
            None,
            VidyoConnectorStateDisconnected,
            VidyoConnectorStateDisconnectedUnexpected,
            VidyoConnectorStateConnectionFailure,
            VidyoConnectorStateConnected
        }


        /// <summary>
        /// Ten members numbered 0 to 9, with Default at 0.
        /// </summary>
        public enum WorkFlowActivityType
        {
            Default,
            ContentItem,
            ShowExplanation,
            View,
            Questionnaire,
            CombinedActivity,
            Explanation,
            InformedConsent,
            RespondToOpenTextBox,
            QUESTIONNAIRE_GROUP_ACTIVITY
        }

        /// <summary>
        /// Kind of record a locally created id is for (GenericMethods.GetNewContentId).
        /// </summary>
        public enum ContentType
        {
            /// <summary>
            /// As the only member and equal to 0, NoType is also what default(ContentType) and
            /// every failed ToEnum parse return.
            /// </summary>
            NoType
        }
    }
}
