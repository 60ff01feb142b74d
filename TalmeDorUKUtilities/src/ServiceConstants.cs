/*
 * Holds only public string constants naming what is exchanged with a remote service: environment
 * keys and base addresses, relative request paths, OAuth-style token form fields and error codes,
 * HTTP header names and values, JSON:API document and paging member names, and per-feature JSON
 * keys and XML names for settings, resources, profiles, chat, observations, tasks, education
 * content, appointments, medications, consents, diary entries and documents. There is no state, no
 * method and no required call order; each value is read through the type name. Because C# copies
 * const values into every assembly that reads them, a changed value only reaches those callers
 * after they are rebuilt.
 */
namespace TalmeDor.UK.Utilities
{
    /// <summary>
    /// Every member is a const, which C# treats as static, so members are read as
    /// ServiceConstants.Name and creating an instance gives nothing extra. Many distinct names
    /// share one value, such as "id", "type", "ServerID" and "list"; each is its own constant, so
    /// editing one leaves the others unchanged.
    /// </summary>
    public class ServiceConstants
    {
        #region Application values
        /// <summary>
        /// Environment pairs: each key constant has its base address constant directly after it.
        /// The default pair below repeats the production key and base address as separate literals,
        /// so pointing the default at another environment means editing both of its lines together.
        /// </summary>
        public const string SE_PROD_ENVIRONMENT_KEY = "prod";
        public const string SE_PROD_ENVIRONMENT_BASE_URL_KEY = "https://app.example/";
        public const string SE_DEV_ENVIRONMENT_KEY = "dev";
        public const string SE_DEV_ENVIRONMENT_BASE_URL_KEY = "https://dev-app.example/";
        public const string SE_DEFAULT_ENVIRONMENT_KEY = "prod";
        public const string SE_DEFAULT_BASE_URL_KEY = "https://app.example/";
        public const string SE_DEFAULT_CLIENT_ID = "YOUR_CLIENT_ID";
        public const string SE_DEFAULT_CLIENT_SECRET = "YOUR_CLIENT_SECRET";
        /// <summary>
        /// Relative path with no leading slash; every base address constant above ends in a slash,
        /// so plain concatenation of a base address and this path yields exactly one separator
        /// between them.
        /// </summary>
        public const string SE_UTC_DATE_TIME_URL_WITHOUT_BASE_URL_KEY = "jsonapi/Comps/CurrentDateTime";
        public const string SE_SYSTEM_ID_KEY = "SystemId";
        public const string SE_SETTINGS_RESOURCES_NAME_JSON_KEY = "ResourceName";
        public const string SE_CURRENT_LOCALE_KEY = "CurrentLocale";
        /// <summary>
        /// Lower-case "id", the JSON:API resource identifier member, also held by SE_SETTING_ID_KEY
        /// below; JSON member names are case-sensitive, so it does not match the upper-case "ID"
        /// used for patient files near the end.
        /// </summary>
        public const string SE_SETTING_SERVER_ID_KEY = "id";
        public const string SE_RESPONSE_DATETIME_JSON_KEY = "datetime";
        /// <summary>
        /// Same slash-free relative form as the date-time path; SETTING_URL_WITHOUT_BASE_URL
        /// further down holds identical text as a separate constant.
        /// </summary>
        public const string SE_SETTINGS_URL_WITHOUT_BASE_URL_KEY = "jsonapi/Comps/Settings";
        /// <summary>
        /// Member names for a setting record's group, key and value; SE_RESOURCE_VALUE_JSON_KEY
        /// also holds "Value", while SE_RESOURCE_VALUE_KEY holds "ResourceValue".
        /// </summary>
        public const string SE_SETTING_GROUP = "SettingGroup";
        public const string SE_SETTING_KEY = "SettingKey";
        public const string SE_SETTING_VALUE_KEY = "Value";
        public const string SE_SETTING_ID_KEY = "id";
        /// <summary>
        /// Deletion flag with a leading underscore; SE_JSON_RESPONSE_IS_DELETED_KEY repeats it,
        /// while "IsDeleted" and "IsDeletedByPatient" further down are different member names, so
        /// each must be matched against the payload it belongs to.
        /// </summary>
        public const string SE_SETTING_IS_DELETED_KEY = "_deleted";
        /// <summary>
        /// Privacy message settings: an enable flag, a display duration whose key names seconds as
        /// its unit, and the message text.
        /// </summary>
        public const string SE_IS_PRIVACY_MESSAGE_ENABLED_KEY = "IsPrivacyMessageEnabled";
        public const string SE_SECONDS_TO_SHOW_PRIVACY_MESSAGE_KEY = "SecondsToShowPrivacyMessage";
        public const string SE_PRIVACY_MESSAGE_KEY = "PrivacyMessage";
        /// <summary>
        /// Menu page member names; payloads are matched by each value, so the value text, not the
        /// constant's name, is what must agree with the server.
        /// </summary>
        public const string SE_MENU_PAGE_SEQUENCE_NUMBER_KEY = "SequenceNr";
        public const string SE_MENU_PAGE_TARGET_KEY = "Target";
        public const string SE_MENU_PAGE_ISACTIVE_KEY = "NodeHide";
        public const string SE_MENU_PAGE_ISMASTER_KEY = "IsMaster";
        public const string SE_MENU_PAGE_ICON_KEY = "NodeIcon";
        public const string SE_MENU_PAGE_ITEMLOCATION_KEY = "Location";
        public const string SE_MENU_PAGE_CELL_FONTSIZE_KEY = "FontSize";
        public const string SE_MENU_PAGE_CELL_TEXT_COLOR_KEY = "FontColor";
        public const string SE_MENU_PAGE_GROUP_KEY = "GroupKey";
        public const string SE_MENU_PAGE_TITLE_KEY = "NodeCaption";
        public const string SE_MENU_PAGE_KEY = "NodeCaption";
        public const string SE_MENU_PAGE_SETTING_KEY = "SettingKey";
        public const string SE_MENU_PAGE_IS_ONLY_ICON_KEY = "IsOnlyIcon";
        /// <summary>
        /// Resource lookups: the group name "Resources", language and culture keys, and members for
        /// the resource name, culture code and value.
        /// </summary>
        public const string SE_RESOURCE_GROUP_NAME_KEY = "Resources";
        public const string SE_CULTURE_CODE_TEXT_KEY = "LanguageCode";
        public const string SE_CULTURE_TEXT_KEY = "Culture";
        public const string SE_RESOURCE_RESOURCES_NAME_JSON_KEY = "ResourceName";
        public const string SE_RESOURCE_CULTURE_CODE_JSON_KEY = "CultureCode";
        public const string SE_RESOURCE_VALUE_JSON_KEY = "Value";
        /// <summary>
        /// Unlike the jsonapi paths above, this value and the privacy message one after it contain
        /// no slash and end in UrlKey; they read as identifiers rather than path segments.
        /// </summary>
        public const string SE_RESOURCE_URL_WITHOUT_BASE_URL_KEY = "GetResourcesUrlKey";
        public const string SE_PRIVACY_MESSAGE_SETTINGS_URL_WITHOUT_BASE_URL_KEY = "GetPrivacyMessageSettingsUrlKey";
        public const string SE_RESOURCE_ID_KEY = "id";
        public const string SE_RESOURCE_KEY = "ResourceKey";
        public const string SE_RESOURCE_VALUE_KEY = "ResourceValue";
        public const string SE_RESOURCE_GROUP_KEY = "ResourceGroup";
        /// <summary>
        /// Form field names for an OAuth 2.0 resource-owner password request; "password" is also
        /// the standard grant_type value for that flow, so the one text can serve as field name and
        /// value.
        /// </summary>
        public const string SE_GRANT_TYPE_TEXT_KEY = "grant_type";
        public const string SE_USERNAME_TEXT_KEY = "username";
        public const string SE_PASSWORD_TEXT_KEY = "password";
        public const string SE_SMS_TEXT_KEY = "SMS";
        /// <summary>
        /// Media type for JSON, named for the Accept header but equally valid as a Content-Type
        /// value.
        /// </summary>
        public const string SE_ACCEPT_HEADER_JSON_KEY = "application/json";
        /// <summary>
        /// Header names; HTTP header names are case-insensitive, so their casing here does not
        /// matter, unlike the JSON member names elsewhere in this class.
        /// </summary>
        public const string SE_AUTHORIZATION_HEADER_TEXT_KEY = "Authorization";
        public const string SE_CONTENT_TYPE_HEADER_TEXT_KEY = "Content-Type";
        public const string SE_HOST_HEADER_TEXT_KEY = "Host";
        /// <summary>
        /// Scheme prefixes include their trailing space, so a credential is appended with no
        /// separator: "Bearer " plus a token abc gives "Bearer abc". Without the space, scheme and
        /// credential would run together into one word.
        /// </summary>
        public const string SE_BEARER_TEXT_KEY = "Bearer ";
        public const string SE_BASIC_TEXT_KEY = "Basic ";
        /// <summary>
        /// Media type for a body of name=value pairs joined by &amp;, the format OAuth token
        /// requests use.
        /// </summary>
        public const string SE_CONTENT_TYPE_FORM_URLENCODED_KEY = "application/x-www-form-urlencoded";
        /// <summary>
        /// Standard OAuth error response members: a short error code and a human-readable
        /// description.
        /// </summary>
        public const string SE_RESPONSE_ERROR_JSON_KEY = "error";
        public const string SE_RESPONSE_ERROR_DESCRIPTION_JSON_KEY = "error_description";
        /// <summary>
        /// HTTP method names in upper case; method tokens are case-sensitive in HTTP, so the casing
        /// matters here.
        /// </summary>
        public const string SE_HTTP_POST_KEY = "POST";
        public const string SE_HTTP_PATCH_KEY = "PATCH";
        public const string SE_HTTP_DELETE_KEY = "DELETE";
        /// <summary>
        /// Password reset fields; SE_NEW_PASSWORD_TEXT_KEY and SE_NEW_PASSWORD_KEY hold the same
        /// "newPassword" text.
        /// </summary>
        public const string SE_SECURITY_QUESTION_KEY = "securityQuestion";
        public const string SE_NEW_PASSWORD_TEXT_KEY = "newPassword";
        /// <summary>
        /// Multi-factor sign-in fields: "multifactor" alongside a login identifier and the second
        /// factor's type and value; SE_TWO_FACTOR_TYPE_JSON_KEY later repeats "factor2type".
        /// </summary>
        public const string SE_GRANT_MULTIFACTOR_TEXT_KEY = "multifactor";
        public const string SE_LOGIN_ID_TEXT_KEY = "login_id";
        public const string SE_FACTOR_2_TYPE_TEXT_KEY = "factor2type";
        public const string SE_FACTOR_2_VALUE_TEXT_KEY = "factor2value";
        /// <summary>
        /// Custom header names carrying a client identifier and an HMAC signature; an HMAC only
        /// verifies when both sides sign exactly the same bytes with the same key.
        /// </summary>
        public const string SE_CLIENT_IDENTIFIER_HEADER_TEXT_KEY = "X-ClientId";
        public const string SE_HMAC_SIGNATURE_HEADER_TEXT_KEY = "X-Signature";
        /// <summary>
        /// "refresh_token" is both the OAuth grant_type value for renewing a token and the response
        /// member carrying the new refresh token; SE_REFRESH_TOKEN_JSON_KEY below holds the same
        /// text.
        /// </summary>
        public const string SE_REFRESH_TOKEN_KEY = "refresh_token";
        /// <summary>
        /// JSON:API error responses carry an "errors" array whose entries may have a "title"; the
        /// titles below are full sentences held as literal text.
        /// </summary>
        public const string SE_RESPONSE_ERRORS_JSON_KEY = "errors";
        public const string SE_RESPONSE_TITLE_JSON_KEY = "title";
        /// <summary>
        /// Exact authentication failure titles. The first holds both status words joined by a
        /// vertical bar inside one literal; the next two hold each word alone. Any change of
        /// wording, casing or punctuation changes what a text-equality check against these titles
        /// will match.
        /// </summary>
        public const string SE_BEARER_TOKEN_ERROR_TITLE_REJECTED_REVOKED_KEY = "Authentication failed: Bearer token status is Rejected|Revoked";
        public const string SE_BEARER_TOKEN_ERROR_TITLE_REJECTED_KEY = "Authentication failed: Bearer token status is Rejected";
        public const string SE_BEARER_TOKEN_ERROR_TITLE_REVOKED_KEY = "Authentication failed: Bearer token status is Revoked";
        public const string SE_BEARER_TOKEN_ERROR_TITLE_UNKNOWN_KEY = "Authentication failed: Unknown Bearer token";
        public const string SE_BEARER_TOKEN_ERROR_TITLE_FAILED_KEY = "Authentication failed: Bearer token status is Failed";
        public const string SE_BEARER_TOKEN_ERROR_TITLE_EXPIRED_KEY = "Authentication failed: Bearer token has expired";
        public const string SE_INVALID_REFRESH_TOKEN_TITLE_KEY = "Invalid refresh token";
        /// <summary>
        /// Six asterisks then a space. Followed by a number's ending such as 1234, it reads as six
        /// asterisks, a space and 1234, showing only the last digits.
        /// </summary>
        public const string SE_INITIAL_MOBILE_NUMBER_KEY = "****** ";
        public const string SE_SECURITY_QUESTION_ANSWER_KEY = "securityQuestionAnswer";
        public const string SE_NEW_PASSWORD_KEY = "newPassword";
        /// <summary>
        /// Observation metadata lookup key in the same UrlKey form; the base address constant after
        /// it is a full literal of its own, independent of the environment pairs at the top, so
        /// changing environment there does not change it.
        /// </summary>
        public const string SE_OBSERVATIONS_METADATA_URL_WITHOUT_BASE_URL_KEY = "GetObservationMetadataWithRangeURLKey";
        public const string SE_OBSERVATIONS_METADATA_BASE_URL_KEY = "http://203.0.113.10:8001";
        public const string SE_OBSERVATION_METADATA_TEST_TOKEN_KEY = "YOUR_TEST_TOKEN";
        /// <summary>
        /// Observation metadata members: code, identifier, set name, code system, unit and decimal
        /// places.
        /// </summary>
        public const string SE_OBSERVATION_METADATA_OBSERVATION_CODE_KEY = "ObservationCode";
        public const string SE_OBSERVATION_METADATA_OBSERVATION_IDENTIFIER_KEY = "ObservationIdentifier";
        public const string SE_OBSERVATION_METADATA_OBSERVATION_SET_NAME_KEY = "ObservationSetName";
        public const string SE_OBSERVATION_METADATA_OBSERVATION_CODE_SYSTEM_KEY = "ObservationCodeSystem";
        public const string SE_OBSERVATION_METADATA_UNIT_KEY = "ObservationUnit";
        /// <summary>
        /// The same "NumberDecimals" text also appears as SE_QUESTION_NUMBERDECIMALS_KEY for
        /// questionnaire items; the two constants are independent.
        /// </summary>
        public const string SE_OBSERVATION_METADATA_NUMBER_DECIMALS_KEY = "NumberDecimals";
        /// <summary>
        /// Three range pairs, each with upper and lower members: an absolute range, a normal range
        /// and a patient target range, plus a single target value. Only the normal and target
        /// ranges have band colour members.
        /// </summary>
        public const string SE_OBSERVATION_METADATA_RANGES_ABSOLUTE_UPPER_VALUE_KEY = "RangeUpperValue";
        public const string SE_OBSERVATION_METADATA_RANGES_ABSOLUTE_LOWER_VALUE_KEY = "RangeLowerValue";
        public const string SE_OBSERVATION_METADATA_RANGES_NORMAL_UPPER_VALUE_KEY = "NormalUpperValue";
        public const string SE_OBSERVATION_METADATA_RANGES_NORMAL_LOWER_VALUE_KEY = "NormalLowerValue";
        public const string SE_OBSERVATION_METADATA_RANGES_TARGET_UPPER_VALUE_KEY = "PatientTargetUpperValue";
        public const string SE_OBSERVATION_METADATA_RANGES_TARGET_LOWER_VALUE_KEY = "PatientTargetLowerValue";
        public const string SE_OBSERVATION_METADATA_RANGES_TARGET_VALUE_KEY = "RangeTargetValue";
        public const string SE_OBSERVATION_METADATA_RANGES_NORMAL_BAND_COLOUR_VALUE_KEY = "NormalRangeBandColor";
        public const string SE_OBSERVATION_METADATA_RANGES_TARGET_BAND_COLOUR_VALUE_KEY = "PatientTargetRangeBandColor";
        public const string SE_OBSERVATION_METADATA_ALLOW_INPUT_BY_PATIENT_KEY = "AllowInputByPatient";
        /// <summary>
        /// Identifier members: MetaDataServerID for metadata, then ServerID with its plural
        /// ServerIDs for a collection, and ExternalID.
        /// </summary>
        public const string SE_METADATA_SERVER_ID_JSON_KEY = "MetaDataServerID";
        public const string SE_OBSERVATION_METADATA_TARGET_NAME_KEY = "TargetName";
        public const string SE_OBSERVATIONS_TARGET_URL_KEY = "GetObservationTargetURLKey";
        public const string SE_SERVER_ID_JSON_KEY = "ServerID";
        public const string SE_SERVER_IDS_JSON_KEY = "ServerIDs";
        public const string SE_EXTERNAL_ID_JSON_KEY = "ExternalID";
        /// <summary>
        /// "list" also names the root element in the observation and medication XML payloads
        /// further down.
        /// </summary>
        public const string SE_LIST_JSON_KEY = "list";
        public const string SE_ADDED_ON_JSON_KEY = "AddedOn";
        /// <summary>
        /// OAuth token response members: access token, refresh token and token type, plus
        /// factor2type and phonenumber_endswith, which lie outside the standard set.
        /// </summary>
        public const string SE_ACCESS_TOKEN_JSON_KEY = "access_token";
        public const string SE_REFRESH_TOKEN_JSON_KEY = "refresh_token";
        public const string SE_TWO_FACTOR_TYPE_JSON_KEY = "factor2type";
        public const string SE_TOKEN_TYPE_JSON_KEY = "token_type";
        public const string SE_PHONE_NUMBER_ENDS_JSON_KEY = "phonenumber_endswith";

        /// <summary>
        /// JSON:API top-level members: primary "data", related "included" resources and "meta",
        /// with each resource object identified by "id" and "type".
        /// </summary>
        public const string SE_RESPONSE_DATA_JSON_KEY = "data";
        public const string SE_PROFILE_RESPONSE_DATETIME_JSON_KEY = "datetime";
        public const string SE_PROFILE_RESPONSE_TYPE_JSON_KEY = "type";
        /// <summary>
        /// Profile flags for messaging: whether the patient may open a conversation, whether the
        /// relation has expired and whether chat is allowed.
        /// </summary>
        public const string SE_PROFILE_RESPONSE_CANPATIENTSTARTCOMMUNICATION_KEY = "CanPatientStartCommunication";
        public const string SE_PROFILE_RESPONSE_IS_RELATION_EXPIRED_JSON_KEY = "IsRelationExpired";
        public const string SE_PROFILE_RESPONSE_CHAT_ALLOWED_JSON_KEY = "ChatAllowed";
        public const string SE_JSON_RESPONSE_IS_DELETED_KEY = "_deleted";
        public const string SE_PROFILE_RESPONSE_ID_JSON_KEY = "id";
        public const string SE_PROFILE_RESPONSE_SERVER_ID_JSON_KEY = "ServerID";
        /// <summary>
        /// "UserName" starts with an upper-case U; the OAuth form field "username" is all lower
        /// case, and the two are different keys.
        /// </summary>
        public const string SE_USER_NAME_JSON_KEY = "UserName";
        public const string SE_PROFILE_RESPONSE_USER_LOGIN_ALIAS_JSON_KEY = "UserLoginAlias";
        public const string SE_PROFILE_RESPONSE_USER_FIRST_NAME_JSON_KEY = "UserFirstName";
        public const string SE_PROFILE_RESPONSE_USER_MIDDLE_NAME_JSON_KEY = "UserMiddleName";
        public const string SE_PROFILE_RESPONSE_USER_LAST_NAME_JSON_KEY = "UserLastName";
        public const string SE_PROFILE_RESPONSE_USER_LANGUAGE_JSON_KEY = "UserLanguage";
        public const string SE_PROFILE_RESPONSE_HEIGHT_UNIT_JSON_KEY = "HeightUnit";
        public const string SE_PROFILE_RESPONSE_USER_CULTURE_JSON_KEY = "UserCulture";
        public const string SE_PROFILE_RESPONSE_USER_TIME_ZONE_JSON_KEY = "UserTimeZone";
        public const string SE_PROFILE_RESPONSE_USER_CONVERSATION_CONTEXT_MARKER_JSON_KEY = "UserConversationContextMarker";
        /// <summary>
        /// Photo upload members: an operation name, a file name and the image as Base64 text;
        /// SE_USER_PROFILE_PHOTO_FILE_EXTENSION_KEY supplies the extension.
        /// </summary>
        public const string SE_PROFILE_RESPONSE_USER_PHOTO_OPERATION_JSON_KEY = "UserPhotoOperation";
        public const string SE_PROFILE_RESPONSE_USER_PHOTO_FILE_NAME_JSON_KEY = "UserPhotoFileName";
        public const string SE_PROFILE_RESPONSE_USER_PHOTO_BASE64_STRING_JSON_KEY = "UserPhotoBase64String";
        public const string SE_PROFILE_RESPONSE_PROVIDER_ID_JSON_KEY = "ProviderID";
        public const string SE_PROFILE_RESPONSE_PROVIDER_TYPE_JSON_KEY = "ProviderType";
        public const string SE_PROFILE_RESPONSE_EMAIL_JSON_KEY = "Email";
        public const string SE_PROFILE_RESPONSE_PHONE_JSON_KEY = "Phone";
        public const string SE_PROFILE_RESPONSE_USER_MOBILE_NUMBER_JSON_KEY = "UserMobileNumber";
        /// <summary>
        /// Full name members differ by party: "Name" for providers, "UserFullName" for users and
        /// "FullName" for professionals, so a reader must pick the one matching the record it
        /// parses.
        /// </summary>
        public const string SE_PROVIDER_PROFILE_RESPONSE_FULLNAME_JSON_KEY = "Name";
        public const string SE_USER_PROFILE_RESPONSE_FULLNAME_JSON_KEY = "UserFullName";
        public const string SE_PROFILE_RESPONSE_DOB_JSON_KEY = "DOB";
        public const string SE_PROFILE_RESPONSE_GENDER_JSON_KEY = "Gender";
        public const string SE_PROFILE_RESPONSE_ADDRESS_JSON_KEY = "Address";
        public const string SE_PROFILE_RESPONSE_INCLUDED_JSON_KEY = "included";

        public const string SE_PROFILE_RESPONSE_PHOTO_JSON_KEY = "ProfessionalPhoto";

        public const string SE_PROFILE_RESPONSE_RELATION_NAME_JSON_KEY = "RelationName";
        public const string SE_USER_HEIGHT_JSON_KEY = "UserHeight";
        public const string SE_USER_EMAIL_ID_JSON_KEY = "UserEmail";
        public const string SE_LOGIN_GUID_JSON_KEY = "LoginGUID";
        /// <summary>
        /// Three separate chat identifier member names; the last ends in IID, not ID, so it is not
        /// a respelling of the others.
        /// </summary>
        public const string SE_CHAT_USER_ID_JSON_KEY = "UserChatParticipantID";
        public const string SE_CHAT_PARTICIPENT_ID_JSON_KEY = "ChatParticipantID";
        public const string SE_PARTICIPENT_ID_JSON_KEY = "ParticipantIID";
        public const string SE_PROFESSIONAL_PROFILE_RESPONSE_FULLNAME_JSON_KEY = "FullName";
        public const string SE_PROFILE_RESPONSE_PROVIDER_PHONE_JSON_KEY = "ProviderPhone";
        /// <summary>
        /// Type member and its value for posting a user profile as a JSON:API resource object.
        /// </summary>
        public const string SE_USER_PROFILE_POST_RESPONSE_TYPE_JSON_KEY = "type";
        public const string SE_USER_PROFILE_POST_RESPONSE_TYPE_VALUE_JSON_KEY = "UserProfile";
        /// <summary>
        /// Extension with its leading dot, so it is appended directly: a file name photo becomes
        /// photo.jpg.
        /// </summary>
        public const string SE_USER_PROFILE_PHOTO_FILE_EXTENSION_KEY = ".jpg";
        public const string SE_PROVIDER_PROFILE_FUNCTION_JSON_KEY = "Function";

        /// <summary>
        /// Query parameter names: an appointment id, an education assignment origin, the JSON:API
        /// include parameter with "Photo" as the relation to include, and a ModifiedSince filter.
        /// </summary>
        public const string SE_APPOINTMENT_ID_PARAM_KEY = "AppointmentID";
        public const string SE_EDUCATION_ASSIGNED_FROM_PARAM_KEY = "AssignedFrom";
        public const string SE_RESPONSE_SERVER_ID_JSON_KEY = "id";
        public const string SE_RESPONSE_TYPE_JSON_KEY = "type";
        public const string SE_INCLUDE_PARAM_KEY = "include";
        public const string SE_PHOTO_PARAM_VALUE_KEY = "Photo";
        public const string SE_MODIFIED_SINCE_PARAM_KEY = "ModifiedSince";

        /// <summary>
        /// Image size limits sent as query parameter names.
        /// </summary>
        public const string SE_MAX_HEIGHT_PARAM_KEY = "MaxHeight";
        public const string SE_MAX_WIDTH_PARAM_KEY = "MaxWidth";
        public const string SE_RESPONSE_META_JSON_KEY = "meta";
        /// <summary>
        /// JSON:API paging: requests send page[number] and page[size], and the response meta.page
        /// object reports total-results, size and number. With a page size of 500 and a
        /// total-results of 1200, three pages cover all records, the last holding 200.
        /// </summary>
        public const string SE_PAGE_JSON_KEY = "page";
        public const string SE_PAGE_NUMBER_PARAM_KEY = "page[number]";
        public const string SE_TOTAL_JSON_RECORD_SIZE_KEY = "total-results";
        public const string SE_CURRENT_JSON_RECORD_SIZE_KEY = "size";
        public const string SE_META_PAGE_NUMBER_JSON_KEY = "number";

        public const string SE_PAGE_SIZE_PARAM_KEY = "page[size]";
        public const string SE_MOBILE_APP_PARAM_KEY = "MobileApp";
        /// <summary>
        /// Page size held as text because query strings are text; it must be parsed before doing
        /// arithmetic with it.
        /// </summary>
        public const string SE_MAX_PAGE_SIZE_PARAM_VALUE_KEY = "500";
        public const string SETTING_URL_WITHOUT_BASE_URL = "jsonapi/Comps/Settings";
        /// <summary>
        /// "true" in lower case matches the JSON literal spelling; .NET's Boolean.ToString() yields
        /// "True", so an ordinal comparison against that output needs a case-insensitive match.
        /// </summary>
        public const string SE_IS_STRONG_ENOUGH_KEY = "IsStrongEnough";
        public const string SE_TRUE_KEYWORD_KEY = "true";
        /// <summary>
        /// Composite format string for string.Format: two arguments a and b give "a:b". A
        /// colon-joined identifier and secret is the shape the Basic scheme encodes in Base64 after
        /// SE_BASIC_TEXT_KEY.
        /// </summary>
        public const string SE_STRING_FORMATE_KEY = "{0}:{1}";
        /// <summary>
        /// CurrentDateTime and DoGetURLs name response members; the lower-case "datetime" key near
        /// the top is a different member.
        /// </summary>
        public const string SE_RESPONSE_CURRENT_DATE_TIME_JSON_KEY = "CurrentDateTime";
        public const string SE_DO_GET_URLS_JSON_KEY = "DoGetURLs";
        /// <summary>
        /// OAuth error codes as carried in the "error" member: invalid_grant, invalid_request and
        /// invalid_client are standard codes, while password_expired is not; the constant named for
        /// unauthorized holds invalid_client.
        /// </summary>
        public const string SE_PASSWORD_EXPIRED_ERROR_KEY = "password_expired";
        public const string SE_INVALID_GRANT_KEY = "invalid_grant";
        public const string SE_INVALID_REQUEST_KEY = "invalid_request";
        public const string SE_UNAUTHORIZED_ERROR_KEY = "invalid_client";
        /// <summary>
        /// Dynamic page lookup keys in the UrlKey form, followed by the members and fixed values of
        /// a posted page-data resource: type MobilePageData, StorageType TypeAndMedFacts and
        /// ContextType Patient, with attribute names and values carried in separate members.
        /// </summary>
        public const string SE_DYNAMIC_PAGE_GET_URL_WITHOUT_BASE_URL_KEY = "GetDynamicPagesUrlKey";
        public const string SE_DYNAMICPAGE_DATA_POST_URL_KEY = "PostDynamicPageDataUrlKey";
        public const string SE_DYNAMICPAGE_DATA_GET_URL_KEY = "GetDynamicPageDataUrlKey";
        public const string SE_DYNAMICPAGE_POST_DATA_TYPE_JSON_KEY = "type";
        public const string SE_DYNAMICPAGE_POST_DATA_TYPE_JSON_VALUE_KEY = "MobilePageData";
        public const string SE_DYNAMICPAGE_DATA_ID_JSON_KEY = "id";
        public const string SE_DYNAMICPAGE_POST_DATA_TARGETIID_JSON_KEY = "TargetIID";
        public const string SE_DYNAMIC_PAGE_DATA_STORAGE_TYPE_JSON_KEY = "StorageType";
        public const string SE_DYNAMIC_PAGE_DATA_STORAGE_TYPE_JSON_VALUE_KEY = "TypeAndMedFacts";
        public const string SE_DYNAMIC_PAGE_DATA_PAGE_NAME_JSON_KEY = "MobilePage";
        public const string SE_DYNAMIC_PAGE_DATA_CONTEXT_JSON_KEY = "ContextType";
        public const string SE_DYNAMIC_PAGE_DATA_CONTEXT_JSON_VALUE_KEY = "Patient";
        public const string SE_DYNAMIC_PAGE_DATA_ATTRIBUTES_NAMES_JSON_KEY = "AttributeNames";
        public const string SE_DYNAMIC_PAGE_DATA_ATTRIBUTES_VALUES_JSON_KEY = "AttributeValues";
        public const string SE_DYNAMIC_PAGE_NAME_JSON_KEY = "PageName";
        public const string SE_DYNAMIC_PAGE_DATA_JSON_KEY = "PageData";
        /// <summary>
        /// Language list: a UrlKey lookup, MasterCompany as the system id value, a code and display
        /// name per language, and an IsLeftAligned flag.
        /// </summary>
        public const string SE_LANGUAGE_URL_WITHOUT_BASE_URL_KEY = "GetLanguagesUrlKey";
        public const string SE_LANGUAGE_SYSTEM_ID_VALUE_KEY = "MasterCompany";
        public const string SE_LANGUAGE_CODE_JSON_KEY = "LanguageCode";
        public const string SE_LANGUAGE_VALUE_JSON_KEY = "Language";
        public const string SE_IS_LEFT_ALIGNED_JSON_KEY = "IsLeftAligned";
        /// <summary>
        /// Questionnaire navigation: a workflow activity identifier, an action, the questionnaire
        /// identifier and the current question's id and value.
        /// </summary>
        public const string SE_QUESTION_WFINSTACTIDENTIFIER_KEY = "WFInstActIdentifier";
        public const string SE_QUESTION_ACTION_KEY = "Action";
        public const string SE_QUESTION_IDENTIFIER_KEY = "QuestionnaireIdentifier";
        public const string SE_QUESTION_CURRENT_ID_KEY = "CurrentQuestionID";
        public const string SE_QUESTION_ID_KEY = "QuestionID";
        public const string SE_QUESTION_CURRENT_VALUE_KEY = "CurrentQuestionValue";
        /// <summary>
        /// Per-question display and validation members: number, label, instruction, data type,
        /// mandatory and read-only flags, decimals and a min/max range.
        /// </summary>
        public const string SE_QUESTION_NUMBER_KEY = "QuestionNumber";
        public const string SE_QUESTION_LABEL_KEY = "QuestionLabel";
        public const string SE_QUESTION_INSTRUCTIONTEXT_KEY = "InstructionText";
        public const string SE_QUESTION_DATATYPE_KEY = "DataType";
        public const string SE_QUESTION_ISMANDATORY_KEY = "IsMandatory";
        public const string SE_QUESTION_ISREADONLY_KEY = "IsReadOnly";
        public const string SE_QUESTION_NUMBERDECIMALS_KEY = "NumberDecimals";
        public const string SE_QUESTION_MINVALUE_KEY = "MinValue";
        public const string SE_QUESTION_MAXVALUE_KEY = "MaxValue";
        /// <summary>
        /// Slider questions carry left and right label texts and a step size; choice questions
        /// carry option values, captions and pictures.
        /// </summary>
        public const string SE_QUESTION_SLIDELEFTTEXT_KEY = "SlidebarLeftLabelText";
        public const string SE_QUESTION_SLIDERIGHTTEXT_KEY = "SlidebarRightLabelText";
        public const string SE_QUESTION_SLIDESTEPSIZE_KEY = "SlidebarStepSize";
        public const string SE_QUESTION_OPTIONVALUES_KEY = "OptionValues";
        public const string SE_QUESTION_OPTIONCAPTIONS_KEY = "OptionCaptions";
        public const string SE_QUESTION_OPTIONPICTURES_KEY = "OptionPictures";
        public const string SE_QUESTION_PICTURESOPTION_KEY = "PictureOptions";
        /// <summary>
        /// Which navigation buttons to show, plus progress and the total question count.
        /// </summary>
        public const string SE_QUESTION_SHOWFINISHBUTTON_KEY = "DoShowFinishButton";
        public const string SE_QUESTION_SHOWNEXTBUTTON_KEY = "DoShowNextButton";
        public const string SE_QUESTION_SHOWPREVBUTTON_KEY = "DoShowPreviousButton";
        public const string SE_QUESTION_PROGRESSQUESTION_KEY = "ProgressQuestionnaire";
        public const string SE_QUESTION_TOTNUMBERQUESTION_KEY = "TotalNumberQuestions";
        public const string SE_QUESTION_SLIDEBARTEXT_KEY = "QuestionLabelRight";
        public const string SE_QUESTION_VALUE_KEY = "QuestionValue";
        public const string SE_QUESTION_UNIT_CODE_KEY = "UnitCode";
        /// <summary>
        /// Chat message members: id, body under "Message", send time, subject, sender, receiver,
        /// attachment links and conversation id.
        /// </summary>
        public const string SE_CHAT_RESPONSE_ID_JSON_KEY = "id";
        public const string SE_CHAT_RESPONSE_BODY_JSON_KEY = "Message";
        public const string SE_CHAT_RESPONSE_DATETIME_JSON_KEY = "SentDateTime";
        public const string SE_CHAT_RESPONSE_MESSAGE_SUBJECT_JSON_KEY = "Subject";
        public const string SE_CHAT_RESPONSE_SENDER_KEY = "Sender";
        public const string SE_CHAT_RESPONSE_RECIEVER_KEY = "Receiver";
        public const string SE_CHAT_RESPONSE_ATTACHMENT_LINK_KEY = "links";
        public const string SE_CHAT_RESPONSE_CONVERSATION_ID_KEY = "ConversationsID";
        /// <summary>
        /// Conversation read-state members; the two settings ids differ only in ID versus IID, so
        /// they are different members and cannot stand in for each other.
        /// </summary>
        public const string SE_PATIENTS_CHAT_LAST_READ_DATE_TIME_KEY = "PatientsMessageLastReadDateTime";
        public const string SE_PATIENTS_PARTICIPAN_TCONVERSATION_SETTINGS_ID_KEY = "PatientsParticipantConversationSettingsID";
        public const string SE_PATIENTS_PARTICIPANT_CONVERSATION_SETTINGS_IID_KEY = "PatientsParticipantConversationSettingsIID";
        /// <summary>
        /// Posting a chat message: type SendChat, the returned MessageID, and members for provider
        /// chat id, text, conversation, file name and Base64 attachment content.
        /// </summary>
        public const string SE_CHAT_POST_RESPONSE_TYPE_JSON_KEY = "type";
        public const string SE_CHAT_POST_CHAT_RESPONSE_JSON_KEY = "SendChat";
        public const string SE_CHAT_POST_CHAT_RESPONSE_SERVER_ID_JSON_KEY = "MessageID";
        public const string SE_CONVERSATION_LAST_READ_DATETIME_KEY = "LastReadDateTime";
        public const string SE_CHAT_POST_PROVIDER_CHAT_ID_JSON_KEY = "ProviderChatID";
        public const string SE_CHAT_POST_CHAT_JSON_KEY = "Message";
        public const string SE_CHAT_POST_CONVERSATION_ID_JSON_KEY = "ConversationsID";
        public const string SE_CHAT_POST_FILE_NAME_JSON_KEY = "FileName";
        public const string SE_CHAT_POST_ATTACHMENT_JSON_KEY = "ContentBase64String";
        /// <summary>
        /// Observation members; "Observation" and "PatientsObservations" are distinct type texts,
        /// and BloodGlucose and BP name observation kinds.
        /// </summary>
        public const string SE_OBSERVATION_GETVALUE_JSON_KEY = "ObservationValue";
        public const string SE_OBSERVATION_TYPE_JSON_KEY = "Observation";
        public const string SE_OBSERVATION_GLUCOSE_TYPE_JTOKEN_KEY = "BloodGlucose";
        public const string SE_OBSERVATION_BP_JTOKEN_KEY = "BP";
        public const string SE_OBSERVATION_RESPONSE_TYPE_JSON_KEY = "type";
        public const string SE_POSTOBSERVATION_TYPE_JSON_KEY = "PatientsObservations";
        public const string SE_POSTOBSERVATION_CREATEDON_JSON_KEY = "DateTimeCreation";
        public const string SE_OBSERVATION_SERVER_ID_JSON_KEY = "ServerID";
        public const string SE_OBSERVATION_DATETIME_CONTACT_KEY = "DateTimeContact";
        /// <summary>
        /// Blood pressure is split into separate systolic and diastolic members.
        /// </summary>
        public const string SE_OBSERVATION_BLOODPRESSURE_SYS_KEY = "BPSys";
        public const string SE_OBSERVATION_BLOODPRESSURE_DIA_KEY = "BPDia";
        /// <summary>
        /// Hyphen-joined codes for combined blood pressure and BMI self-measurements.
        /// </summary>
        public const string SE_UNSUPPORTED_BLOODPRESSURE_OBSERVATION_KEY = "PatientSelfMeasurements-BPSysDia";
        public const string SE_UNSUPPORTED_BMI_OBSERVATION_KEY = "PatientSelfMeasurements-BMI";
        /// <summary>
        /// Same text as SE_OBSERVATION_DATETIME_CONTACT_KEY; DateTimeContact recurs for medications
        /// and diary entries too.
        /// </summary>
        public const string SE_OBSERVATION_CREATED_DATE_TIME_KEY = "DateTimeContact";
        public const string SE_IS_PATIENT_PERFORMER_JSON_KEY = "IsPatientPerformer";
        public const string SE_OBSERVATION_NOTE_JOSN_KEY = "ObservationNote";
        public const string SE_OBSERVATION_IDENTIFIER_JSON_KEY = "ObservationIdentifier";
        public const string SE_OBSERVATION_RETURN_SERVERIDS_JSON_KEY = "ServerIDs";
        /// <summary>
        /// XML names for posting observations: a "list" root and PatientsObservations nodes whose
        /// attributes reuse the JSON member spellings. XML names are case-sensitive, so each must
        /// match the receiver character for character.
        /// </summary>
        public const string SE_POST_OBSERVATION_DATA_XML_KEY = "list";
        public const string SE_POST_OBSERVATION_PATIENT_OBSERVATION_XML_NODE_KEY = "PatientsObservations";
        public const string SE_POST_OBSERVATION_EXTERNAL_ID_XML_ATTRIBUTE_KEY = "ExternalID";
        public const string SE_POST_OBSERVATION_SERVER_ID_XML_ATTRIBUTE_KEY = "ServerID";
        public const string SE_POST_OBSERVATION_OBSERVATION_VALUE_XML_ATTRIBUTE_KEY = "ObservationValue";
        public const string SE_POST_OBSERVATION_DATETIME_CONTACT_XML_ATTRIBUTE_KEY = "DateTimeContact";
        public const string SE_POST_OBSERVATION_OBSERVATION_NOTE_XML_ATTRIBUTE_KEY = "ObservationNote";
        public const string SE_POST_OBSERVATION_OBSERVATION_CODE_XML_ATTRIBUTE_KEY = "ObservationCode";
        public const string SE_POST_OBSERVATION_OBSERVATION_CODE_SYSTEM_XML_ATTRIBUTE_KEY = "ObservationCodeSystem";
        public const string SE_POST_OBSERVATION_OBSERVATION_UNIT_XML_ATTRIBUTE_KEY = "ObservationUnit";
        public const string SE_POST_OBSERVATION_IS_PATIENT_PERFORMER__XML_ATTRIBUTE_KEY = "IsPatientPerformer";
        /// <summary>
        /// Task members: type, id, two descriptions, due date, visibility start, workflow activity
        /// type, explanation and activity identifier; the type member here is "Type" with an
        /// upper-case T, unlike the JSON:API "type".
        /// </summary>
        public const string SE_TASK_TYPE_JSON_KEY = "Type";
        public const string SE_TASK_ID_JSON_KEY = "id";
        public const string SE_TASK_DESC_ONE_JSON_KEY = "Description1";
        public const string SE_TASK_DESC_TWO_JSON_KEY = "Description2";
        public const string SE_TASK_DATETIME_DUE_JSON_KEY = "DateTimeDue";
        public const string SE_TASK_WFI_VISIBLE_FROM_DATE_JSON_KEY = "WFIVisibleFromDate";
        public const string SE_TASK_WFI_ACTIVITY_TYPE_JSON_KEY = "WFActivityType";
        public const string SE_TASK_WF_EXPLAINATION_JSON_KEY = "WFExplanation";
        public const string SE_TASK_WF_INST_ACT_IDENTIFIER_JSON_KEY = "WFInstActIdentifier";
        public const string SE_SE_NOTIFICATION_STATUS_JSON_KEY = "NotificationStatus";
        /// <summary>
        /// Finishing a task posts a resource of type FinishWorkflowActivity under the lower-case
        /// "type"; SortOrder and SupportMobile are further task members.
        /// </summary>
        public const string SE_POST_TASK_TYPE_JSON_KEY = "type";
        public const string SE_FINISH_WORKFLOW_ACTIVITY_JSON_KEY = "FinishWorkflowActivity";
        public const string SE_TASK_SORT_ORDER_JSON_KEY = "SortOrder";
        public const string SE_SUPPORT_MOBILE_JSON_KEY = "SupportMobile";
        /// <summary>
        /// Education content members: notification, upper-case Type, text, embedded video, document
        /// type, name and url, link caption, description and url, record id and state. Saving posts
        /// type SaveContentNotificationAndLog under the lower-case "type".
        /// </summary>
        public const string SE_EDUCATION_CONTENT_NOTIFICATION_JSON_KEY = "Notification";
        public const string SE_EDUCATION_CONTENT_TYPE_JSON_KEY = "Type";
        public const string SE_EDUCATION_CONTENT_TEXT_JSON_KEY = "Text";
        public const string SE_EDUCATION_CONTENT_VIDEO_EMBEDDED_JSON_KEY = "Video_EmbeddedCode";
        public const string SE_EDUCATION_CONTENT_DOCUMENT_TYPE_JSON_KEY = "Document_Type";
        public const string SE_EDUCATION_CONTENT_DOCUMENT_NAME_JSON_KEY = "Document_Name";
        public const string SE_EDUCATION_CONTENT_DOCUMENT_URL_JSON_KEY = "Document_Url";
        public const string SE_EDUCATION_CONTENT_URL_CAPTION_JSON_KEY = "URL_Caption";
        public const string SE_EDUCATION_CONTENT_URL_DESCRIPTION_JSON_KEY = "URL_Description";
        public const string SE_EDUCATION_CONTENT_URL_JSON_KEY = "URL";
        public const string SE_EDUCATION_CONTENT_RECORD_IID_JSON_KEY = "RecordIID";
        public const string SE_EDUCATION_CONTENT_STATE_JSON_KEY = "EducationContentState";
        public const string SE_EDUCATION_CONTENT_SAVE_JSON_KEY = "SaveContentNotificationAndLog";
        public const string SE_EDUCATION_CONTENT_REQUEST_TYPE_KEY = "type";

        public const string SE_EDUCATION_CONTENT_CATEGORY_NAME_JSON_KEY = "CategoryName";
        public const string SE_EDUCATION_CONTENT_ITEM_NAME_JSON_KEY = "ContentItemName";
        public const string SE_EDUCATION_CONTENT_NAME_JSON_KEY = "Name";
        public const string SE_EDUCATION_CONTENT_CULTURE_JSON_KEY = "Culture";
        public const string SE_EDUCATION_CONTENT_EXPLANATION_JSON_KEY = "Explanation";
        public const string SE_EDUCATION_CONTENT_SHOW_AS_DEFAULT_EDUCATION_CONTENT_JSON_KEY = "ShowAsDefaultEducationContent";
        /// <summary>
        /// Two Base64 content spellings: the hyphenated lower-case "content-base64" and
        /// "DocumentContentBase64", with ContentItem between them.
        /// </summary>
        public const string SE_CONTENT_BASE64_JSON_KEY = "content-base64";
        public const string SE_CONTENT_ITEM_JSON_KEY = "ContentItem";
        public const string SE_DOCUMENT_CONTENT_BASE64_JSON_KEY = "DocumentContentBase64";

        /// <summary>
        /// "AssignedFrom" is both this member name and the text of
        /// SE_EDUCATION_ASSIGNED_FROM_PARAM_KEY.
        /// </summary>
        public const string SE_EDUCATION_CONTENT_ASSIGNED_FROM_JSON_KEY = "AssignedFrom";
        public const string SE_RESPONSE_IS_DELETED_JSON_KEY = "IsDeleted";


        /// <summary>
        /// Appointment members: status, start and end times, type name, description and video visit
        /// identifiers and service address.
        /// </summary>
        public const string SE_APPOINMENTS_RESPONSE_STATUS_JSON_KEY = "AppointmentStatusValue";
        public const string SE_APPOINMENTS_RESPONSE_DATE_START_JSON_KEY = "StartDateTime";
        public const string SE_APPOINMENTS_RESPONSE_DATE_END_JSON_KEY = "EndDateTime";
        public const string SE_APPOINMENTS_RESPONSE_TYPE_JSON_KEY = "AppointmentTypeName";
        public const string SE_APPOINMENTS_RESPONSE_DESCRIPTION_JSON_KEY = "Description";
        public const string SE_APPOINMENTS_RESPONSE_VIDEO_TENANT_ID_JSON_KEY = "VideoTenantID";
        public const string SE_APPOINMENTS_RESPONSE_VIDEO_VISIT_ID_JSON_KEY = "VideoVisitID";
        public const string SE_APPOINMENTS_RESPONSE_VIDEO_SERVICE_URL_JSON_KEY = "VideoServiceURL";
        /// <summary>
        /// visitState member and an exact server message for a completed visit; being a full
        /// sentence, any text comparison against it depends on every character.
        /// </summary>
        public const string SE_APPOINMENTS_RESPONSE_VISIT_STATE_JSON_KEY = "visitState";
        public const string SE_APPOINMENTS_RESPONSE_VISIT_STATE_COMPLETED_VALUE = "Visit state must be Invited, Present or Active, but is Completed";

        public const string SE_APPOINMENTS_RESPONSE_PROVIDERS_JSON_KEY = "Providers";
        public const string SE_APPOINMENTS_RESPONSE_SHORT_DESCRIPTION_JSON_KEY = "ShortDescription";
        public const string SE_APPOINMENTS_RESPONSE_VISIT_DURATION_JSON_KEY = "VisitDuration";
        public const string SE_APPOINMENTS_RESPONSE_LOCATION_JSON_KEY = "Location";
        public const string SE_APPOINMENTS_RESPONSE_VIDYO_TOKEN_JSON_KEY = "VidyoToken";
        public const string SE_APPOINMENTS_RESPONSE_VIDYO_RESOURCE_ID_JSON_KEY = "VidyoResourceID";


        /// <summary>
        /// Video session tokens and room members; "access-token" is hyphenated, unlike the
        /// underscore in the OAuth "access_token".
        /// </summary>
        public const string SE_APPOINMENTS_RESPONSE_ACCESS_TOKEN = "access-token";
        public const string SE_APPOINMENTS_RESPONSE_UC_ROOM_ID = "ucRoomId";
        public const string SE_APPOINMENTS_RESPONSE_UC_VISIT_SERVICE_TOKEN = "ucVisitServiceToken";
        public const string SE_APPOINMENTS_RESPONSE_UC_SERVICE_URL = "ucServiceUrl"; 
        
        /// <summary>
        /// Key and value for a posted session resource: resourceType set to WebRTCSession.
        /// </summary>
        public const string SE_APPOINMENT_POST_WEB_RTC_SESSION_JSON_KEY = "resourceType";
        public const string SE_APPOINMENT_POST_WEB_RTC_SESSION_JSON_VALUE = "WebRTCSession";

        /// <summary>
        /// API-Version header name with its value 1, held as text.
        /// </summary>
        public const string SE_APPOINMENT_API_VERSION_KEY = "API-Version";
        public const string SE_APPOINMENT_API_VERSION_VALUE = "1";
        /// <summary>
        /// Composite format strings with two slots and no leading slash: string.Format with a and b
        /// gives api/a/visits/b/registerPresent. Supplying fewer than two arguments makes
        /// string.Format throw a FormatException.
        /// </summary>
        public const string SE_APPOINMENT_REGISTER_PRESENT_SERVICE = "api/{0}/visits/{1}/registerPresent";
        public const string SE_APPOINMENT_VISITOR_PRESENT_POLL_SERVICE = "api/{0}/visits/{1}/visitorpresentpoll";
        /// <summary>
        /// Fixed relative path with no format slots.
        /// </summary>
        public const string SE_APPOINMENT_SESSION_SERVICE = "zentevik/rtc/manage/Session";
        /// <summary>
        /// Medication catalogue members: id, name, component, HPK and GPK code and name pairs, RZV
        /// provision code and description, and product group code.
        /// </summary>
        public const string SE_TYPE_JSON_KEY = "type";
        public const string SE_MEDICATION_ID_JSON_KEY = "id";
        public const string SE_MEDICATION_NAME_JSON_KEY = "MedicationName";
        public const string SE_MEDICATION_COMPONENT_JSON_KEY = "MedicationComponent";
        public const string SE_HPK_CODE_JSON_KEY = "HPKCode";
        public const string SE_HPK_NAME_JSON_KEY = "HPKName";
        public const string SE_GPK_CODE_JSON_KEY = "GPKCode";
        public const string SE_GPK_NAME_JSON_KEY = "GPKName";
        public const string SE_RZV_PROVISION_CODE_JSON_KEY = "RZVProvisionCode";
        public const string SE_RZV_PROVISION_DESCRIPTION_JSON_KEY = "RZVProvisionDescription";
        public const string SE_PRODUCT_GROUP_CODE_KEY = "ProductGroupCode";
        /// <summary>
        /// timeunit and doseform each pair with an "abbreviation" member; both abbreviation
        /// constants hold the same text.
        /// </summary>
        public const string SE_TIME_UNIT_JSON_KEY = "timeunit";
        public const string SE_TIME_UNIT_ABBREVIATION_JSON_KEY = "abbreviation";
        public const string SE_DOSEAGE_FORM_UNIT_JSON_KEY = "doseform";
        public const string SE_DOSEAGE_FORM_ABBREVIATION_JSON_KEY = "abbreviation";
        /// <summary>
        /// Patient medication members on the JSON side; the XML attribute names below reuse the
        /// same spellings.
        /// </summary>
        public const string SE_USER_MEDICATION_ID_JSON_KEY = "id";
        public const string SE_USER_MEDICATION_RETURN_SERVERIDS_JSON_KEY = "ServerIDs";
        public const string SE_USER_MEDICATION_SERVER_ID_JSON_KEY = "ServerID";
        public const string SE_USER_MEDICINE_HPK_NAME_JSON_KEY = "HPKName";
        public const string SE_USER_MEDICATION_JSON_TYPE_KEY = "PatientsMedications";
        public const string SE_PATIENTS_MEDICATIONS_LIST_JSON_KEY = "PatientsMedicationsList";
        /// <summary>
        /// XML names for posting medications: a "list" root and PatientsMedications nodes, with
        /// attributes for ids, codes, frequency, time unit, dose form and unit, start and stop
        /// dates, note, prescriber and contact time; PerformerName is the text behind the
        /// prescriber constants.
        /// </summary>
        public const string SE_POST_MEDICATION_DATA_XML_KEY = "list";
        public const string SE_POST_PATIENT_MEDICATIONS_XML_NODE_KEY = "PatientsMedications";
        public const string SE_POST_MEDICATION_EXTERNAL_ID_XML_ATTRIBUTE_KEY = "ExternalID";
        public const string SE_POST_MEDICATION_SERVER_ID_XML_ATTRIBUTE_KEY = "ServerID";
        public const string SE_POST_MEDICATION_HPKCODE_XML_ATTRIBUTE_KEY = "HPKCode";
        public const string SE_POST_MEDICATION_GPKCODE_XML_ATTRIBUTE_KEY = "GPKCode";
        public const string SE_POST_MEDICATION_FREQUENCY_XML_ATTRIBUTE_KEY = "Frequency";
        public const string SE_POST_MEDICATION_TIME_UNIT_XML_ATTRIBUTE_KEY = "TimeUnit";
        public const string SE_POST_MEDICATION_DOSE_FORM_XML_ATTRIBUTE_KEY = "DoseForm";
        public const string SE_POST_MEDICATION_DOSE_UNIT_XML_ATTRIBUTE_KEY = "DoseUnit";
        public const string SE_POST_MEDICATION_START_DATE_XML_ATTRIBUTE_KEY = "StartDate";
        public const string SE_POST_MEDICATION_STOP_DATE_XML_ATTRIBUTE_KEY = "StopDate";
        public const string SE_POST_MEDICATION_NOTE_XML_ATTRIBUTE_KEY = "Note";
        public const string SE_POST_MEDICATION_PRESCRIBER_NAME_XML_ATTRIBUTE_KEY = "PerformerName";
        public const string SE_POST_MEDICATION_DATE_TIME_CONTACT_XML_ATTRIBUTE_KEY = "DateTimeContact";
        /// <summary>
        /// JSON counterparts of the XML medication attributes; the dosage note is "Note" and the
        /// end date is "StopDate".
        /// </summary>
        public const string SE_USER_MEDICATION_DOSAGENOTE_JSON_KEY = "Note";
        public const string SE_USER_MEDICATION_PRESCRIBER_NAME_JSON_KEY = "PerformerName";
        public const string SE_USER_MEDICATION_START_DATE_JSON_KEY = "StartDate";
        public const string SE_USER_MEDICATION_END_DATE_JSON_KEY = "StopDate";
        public const string SE_USER_MEDICATION_DATE_TIME_CONTACT_JSON_KEY = "DateTimeContact";
        public const string SE_USER_MEDICATION_TIME_UNIT_JSON_KEY = "TimeUnit";
        public const string SE_USER_MEDICATION_FREQUENCY_JSON_KEY = "Frequency";
        public const string SE_USER_MEDICATION_DOSE_UNIT_JSON_KEY = "DoseUnit";
        public const string SE_USER_MEDICATION_DOSE_FORM_JSON_KEY = "DoseForm";
        public const string SE_USER_MEDICATION_IS_PATIENT_PERFORMER_JSON_KEY = "IsPatientPerformer";
        /// <summary>
        /// PatientsObservationsList and PatientsMedicationsList are list members distinct from the
        /// PatientsObservations and PatientsMedications type texts.
        /// </summary>
        public const string SE_PATIENTS_OBSERVATIONS_LIST_JSON_KEY = "PatientsObservationsList";
        /// <summary>
        /// Consent members: id, line id, type name, title, status, primary flag, allowed actions,
        /// required reason and the grant and revoke reason texts; the organisation name member is
        /// ConsentTo_First.
        /// </summary>
        public const string SE_CONSENT_ID_KEY = "id";
        public const string SE_CONSENT_LINE_ID_KEY = "ConsentLineID";
        public const string SE_CONSENT_TYPE_NAME_KEY = "ConsentTypeName";
        public const string SE_CONSENT_APPLICATION_TEXT_TITLE_KEY = "Consent_ApplicationTextTitle";
        public const string SE_STATUS_KEY = "Status";
        public const string SE_IS_PRIMARY_CONSENT_KEY = "IsPrimaryConsent";
        public const string SE_ACTIONS_ALLOWED_KEY = "ActionsAllowed";
        public const string SE_REQUIRED_REASON_FOR_ACTION_KEY = "RequiredReasonForAction";
        public const string SE_REASON_TEXT_GRANTED_KEY = "ReasonTextGranted";
        public const string SE_REASON_TEXT_REVOKED_KEY = "ReasonTextRevoked";
        public const string SE_PATIENTS_CONSENT_JSON_TYPE_KEY = "PatientsConsents";
        public const string SE_CONSENT_ORGANISATION_NAME_KEY = "ConsentTo_First";
        /// <summary>
        /// Text translation lookup key and members for the original title and the translated title
        /// and content.
        /// </summary>
        public const string SE_TEXT_TRANSLATIONS_URL_WITHOUT_BASE_URL_KEY = "GetTextTranslationsUrlKey";
        public const string SE_TEXT_TRANSLATIONS_CONTENT_TITLE_KEY = "ContentTitle";
        public const string SE_TEXT_TRANSLATIONS_TRANSLATED_TITLE_KEY = "TranslatedTitle";
        public const string SE_TEXT_TRANSLATIONS_TRANSLATED_CONTENT_KEY = "TranslatedContent";
        /// <summary>
        /// Diary entry members: lower-case type with value PatientsDiary, ids, a sharing flag,
        /// contents, mood, contact time and an attachment as file name plus Base64 content.
        /// </summary>
        public const string SE_DIARY_RESPONSE_TYPE_JSON_KEY = "type";
        public const string SE_POST_DIARY_TYPE_JSON_KEY = "PatientsDiary";
        public const string SE_DIARY_SERVER_ID_JSON_KEY = "ServerID";
        public const string SE_DIARY_ID_JSON_KEY = "id";
        public const string SE_DAIRY_SHARE__JSON_KEY = "ShareWithCareNetwork";
        public const string SE_DAIRY_CONTENTS_JSON_KEY = "DiaryContents";
        public const string SE_DAIRY_MOOD_JSON_KEY = "HowDoYouFeel";
        public const string SE_DAIRY_DATE_TIME_CONTACT = "DateTimeContact";
        public const string SE_DAIRY_FILE_NAME_JSON_KEY = "FileName";
        public const string SE_DAIRY_ATTACHMENT_JSON_KEY = "ContentBase64String";
        /// <summary>
        /// Diary photo operation member and its two values, Upload and Delete.
        /// </summary>
        public const string SE_PATIENT_DIARY_PHOTO_OPERATION = "PatientDiaryPhotoOperation";
        public const string SE_PATIENT_DIARY_PHOTO_OPERATION_UPLOAD_KEY = "Upload";
        public const string SE_PATIENT_DIARY_PHOTO_OPERATION_DELETE_KEY = "Delete";
        public const string SE_PATIENT_DIARY_NAME_JSON_KEY = "name";
        /// <summary>
        /// Path segment with a slash on both sides, so it joins two parts with no further
        /// separator: a and b become a/_files/b.
        /// </summary>
        public const string SE_PATIENT_DIARY_FILE_KEY = "/_files/";
        /// <summary>
        /// Medical record members: id, header and sub-header.
        /// </summary>
        public const string SE_MEDICAL_RECORD_ID_JSON_KEY = "MedicalRecordId";
        public const string SE_MEDICAL_RECORD_HEADER_JSON_KEY = "MedicalRecordHeader";
        public const string SE_MEDICAL_RECORD_SUB_HEADER_JSON_KEY = "MedicalRecordSubHeader";
        /// <summary>
        /// Patient file members; the deletion flag here is IsDeletedByPatient, distinct from
        /// "_deleted" and "IsDeleted".
        /// </summary>
        public const string SE_FILE_IS_DELETED_KEY = "IsDeletedByPatient";
        public const string SE_FILE_DESCRIPTION_JSON_KEY = "Details";
        public const string SE_FILE_SHORT_DESC_JSON_KEY = "ShortDesc";
        public const string SE_FILE_SOURCE_TO_JSON_KEY = "SourceTo";
        public const string SE_FILE_RECEIVED_ON_JSON_KEY = "ReceivedOn";
        /// <summary>
        /// Document type text, its list member and the XML node name for posting documents;
        /// PatientReports is a separate XML node.
        /// </summary>
        public const string SE_PATIENTS_DOCUMENTS_JSON_TYPE_KEY = "PatientsDocuments";
        public const string SE_PATIENTS_DOCUMENTS_LIST_JSON_KEY = "PatientsDocumentsList";
        public const string SE_POST_PATIENT_DOCUMENTS_XML_NODE_KEY = "PatientsDocuments";
        public const string SE_FILE_TYPE_JSON_KEY = "DocumentType";
        public const string SE_FILE_ATTACHMENT_JSON_KEY = "Attachments";
        public const string SE_USER_PREF_LANGUAGE_KEY = "UserPrefLanguage";
        public const string SE_POST_PATIENT_REPORTS_XML_NODE_KEY = "PatientReports";
        /// <summary>
        /// "ID" in upper case, unlike the JSON:API "id"; since JSON member names are
        /// case-sensitive, the two never match each other.
        /// </summary>
        public const string SE_PATIENTFILE_SERVER_ID_JSON_KEY = "ID";
        public const string SE_ISREAD_JSON_KEY = "IsRead";
        #endregion
    }
}
