/*
 * Moves user profiles between the server and the local user database: it downloads the patient's
 * own profile, the linked provider profiles and a separate professionals list, and uploads local
 * patient profile changes. Each download sends an HttpService GET filtered by ModifiedSince from
 * the last sync time, with picture size limits read from SettingsService. It then maps the JSON
 * items that carry an id into UserModel objects and saves them through UserDatabase only when at
 * least one was mapped. Sync methods report through the BaseDTO passed in: ErrorCode comes from
 * the HTTP call and then from the save, and RecordCount is the number saved or uploaded. Each
 * internal and public method catches its own exceptions and sets an error code instead of
 * throwing, and all but the date check log them. The other methods read, save or update local user
 * data, or check a date string against the user's culture.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// User service handles all the operation related to user profile
    /// </summary>
    public class UserService : BaseService
    {
        #region Private Variables
        /// <summary>
        /// Prefix for every log entry written here, joined with the method name, for example
        /// "UserService.GetUserDataAsync()".
        /// </summary>
        private const string _FILE_NAME = "UserService";
        #endregion

        #region Internal/Public Methods
        /// <summary>
        /// Downloads professional profiles changed since lastSyncedDate and saves them locally with
        /// the second argument of SaveUserDataAsync set to true. RecordCount is only set when
        /// something is saved, so an empty or unchanged result leaves it as the caller left it.
        /// </summary>
        internal async Task SyncProfessionalsProfilesFromServerAsync(BaseDTO returnResult, DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            // Any exception, including one thrown while mapping a single item inside the LINQ
            // query, ends the whole sync in the catch below, and nothing from that response is
            // saved.
            try
            {
                ServiceDTO response = new ServiceDTO();
                // ModifiedSince is sent in UTC with milliseconds and a trailing Z, in the
                // invariant culture, so the device's regional settings cannot change its format.
                // MaxHeight and MaxWidth both come from the same ProfilePicSizeKey setting, which
                // asks for photos bounded by a square. The request asks for 500 records per page,
                // and this method makes only one request.
                HttpService contextHttp = new HttpService();
                ///Parameters which are required by the method
                HttpRequestModel<List<KeyValuePair<string, string>>> request = new HttpRequestModel<List<KeyValuePair<string, string>>>()
                {
                    CancellationToken = cancellationToken,
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync(ESettingsManagement.ProfessionalsProfileUrlWithoutBaseUrlKey.ToString()),
                    ///Query parameters which are required by the method
                    QueryParameters = new Dictionary<string, string>()
                    {
                        { "include" , "Photo" },
                        { "ModifiedSince" , lastSyncedDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) },
                        { "MaxHeight" , await new SettingsService().GetSettingsValueByKeyAsync(ESettingsManagement.ProfilePicSizeKey.ToString()) },
                        { "MaxWidth" , await new SettingsService().GetSettingsValueByKeyAsync(ESettingsManagement.ProfilePicSizeKey.ToString()) },
                        { "page[size]" , "500" }
                    }
                };

                ///Invoke Service Call
                await contextHttp.GetAsync(response, request);
                // The HTTP result is copied first, so a failed call is reported even though
                // nothing below runs.
                returnResult.ErrorCode = response.ErrorCode;
                if (response.ErrorCode == Enums.ErrorCodes.NoError)
                {
                    UserDTO profileData = new UserDTO();
                    ///Check if response has valid results
                    var serviceResponse = CheckServiceResponseDataAsync(response.Response);
                    // A null or empty result is not an error: ErrorCode stays NoError and nothing
                    // is saved.
                    if (serviceResponse != null && serviceResponse.HasValues)
                    {
                        ///Map data from serviceResult to data model 'profileData'
                        profileData.Users = serviceResponse
                            .Where(dataItem => dataItem[EProviderProfileProperty.ParticipantIID.ToString()] != null)
                            .Select(dataItem => MapProfessionalsDataToModel(dataItem)).ToList();

                        ///If there are updated profile user then save it
                        if (profileData.Users?.Count > 0)
                        {
                            // The save writes its outcome into profileData.ErrorCode, which then
                            // replaces the HTTP result in returnResult.
                            await new UserDatabase().SaveUserDataAsync(profileData, true);
                            returnResult.ErrorCode = profileData.ErrorCode;
                            returnResult.RecordCount = profileData.Users.Count;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Replaces whatever error code was set before the exception, so callers see only
                // the sync failure.
                returnResult.ErrorCode = Enums.ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors($"{_FILE_NAME}.{nameof(SyncProfessionalsProfilesFromServerAsync)}()", ex);
            }
        }
        /// <summary>
        /// Maps one professional item. ParticipantIID supplies both the numeric ServerUserID and
        /// the string UserName. A blank _deleted value counts as false, and any other value goes
        /// through Convert.ToBoolean, which throws unless it reads true or false. UserType is
        /// always Professional.
        /// </summary>
        UserModel MapProfessionalsDataToModel(JToken dataItem)
        {
            ///Mapped the value to user model
            UserModel user = new UserModel()
            {
                ServerUserID = (Int64)dataItem[EProviderProfileProperty.ParticipantIID.ToString()],
                UserName = (string)dataItem[EProviderProfileProperty.ParticipantIID.ToString()],
                IsDeleted = (string.IsNullOrWhiteSpace((string)dataItem[EProviderProfileProperty._deleted.ToString()])) ? false : Convert.ToBoolean((string)dataItem[EProviderProfileProperty._deleted.ToString()]),
                UserType = TalmeDor.UK.Utilities.Enums.UserType.Professional.ToString(),
                IsSynced = true
            };
            // Deleted records carry only the id, type and flags set above. Their name, contact
            // details and photo stay unset, so the save step can tell them apart.
            if (!user.IsDeleted)
            {
                user.Speciality = (string)dataItem[EProviderProfileProperty.RelationName.ToString()];
                user.UserFullName = ((string)dataItem[EProviderProfileProperty.FullName.ToString()]).Trim();
                user.UserEmail = (string)dataItem[EProviderProfileProperty.Email.ToString()];
                user.UserMobileNumber = (string)dataItem[EProviderProfileProperty.ProviderPhone.ToString()];
                // The photo is read from a freshly parsed copy of the item. A missing or blank
                // value gives a null photo, and anything else is decoded from base64 into bytes.
                var profilePhoto = JToken.Parse(dataItem.ToString())[EProviderProfileProperty.ProfessionalPhoto.ToString()];
                user.UserPhoto = profilePhoto != null && !string.IsNullOrWhiteSpace(profilePhoto.ToString()) ? Convert.FromBase64String(profilePhoto.ToString()) : null;
            }
            return user;
        }

        /// <summary>
        /// Downloads either the patient's own profile or the linked provider profiles, chosen by
        /// syncDataFor, and stores them with the second argument of SaveUserDataAsync set to false.
        /// Any value other than Patient takes the provider path.
        /// </summary>
        internal async Task SyncProfilesFromServerAsync(BaseDTO returnResult, Enums.DataSyncFor syncDataFor, DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            try
            {
                // Both branches fill this DTO's ErrorCode, ErrorDescription and Users, and the
                // code below checks that DTO rather than throwing.
                UserDTO profileData = new UserDTO();
                if (syncDataFor == Enums.DataSyncFor.Patient)
                {
                    await GetUserProfileFromServerAsync(profileData, lastSyncedDate, cancellationToken);
                }
                else
                {
                    await GetProviderProfilesFromServerAsync(profileData, lastSyncedDate, cancellationToken);
                }

                returnResult.ErrorCode = profileData.ErrorCode;
                if (profileData.ErrorCode == Enums.ErrorCodes.NoError)
                {
                    ///Save the profiles received from server in local DB and return the saved records count
                    if (profileData.Users?.Count > 0)
                    {
                        // The provider and patient paths share this single save call, so the false
                        // flag applies to both.
                        await new UserDatabase().SaveUserDataAsync(profileData, false);
                        returnResult.ErrorCode = profileData.ErrorCode;
                        returnResult.RecordCount = profileData.Users.Count;
                    }
                }
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = Enums.ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors($"{_FILE_NAME}.{nameof(SyncProfilesFromServerAsync)}()", ex);
            }
        }

        /// <summary>
        /// Update changes done in local profiles data on device to server
        /// </summary>
        /// <param name="returnResult"></param>
        /// <returns></returns>
        public async Task SyncUserProfileToServerAsync(BaseDTO returnResult, HttpClient httpClient, CancellationToken cancellationToken)
        {
            // When no local patient profile is waiting for upload, nothing is sent and
            // returnResult is left untouched.
            try
            {
                ///Get the updated profile which are not synced with server
                UserModel userData = await new UserDatabase().GetUserProfileForSyncToServerAsync(Enums.UserType.Patient);
                if (userData != null)
                {
                    ServiceDTO response = new ServiceDTO();
                    // The PATCH goes to the profile URL followed by "/" and the server id, for
                    // example ".../UserProfile/1234". Its body is the JSON built by
                    // MapUserProfileToJson.
                    HttpService contextHttp = new HttpService();
                    ///Parameters which are required by the method
                    HttpRequestModel<string> request = new HttpRequestModel<string>()
                    {
                        URLWithoutBaseURL = $"{await new SettingsService().GetSettingsValueByKeyAsync(ESettingsManagement.UserProfileUrlKey.ToString())}/{userData.ServerUserID}",
                        ContentToSend = MapUserProfileToJson(userData),
                        CancellationToken = cancellationToken
                    };

                    ///Invoke Service Call
                    await contextHttp.PatchAsync(response, request);
                    returnResult.ErrorCode = response.ErrorCode;
                    // When the PATCH fails, the local IsSynced and IsProfilePhotoUpdated flags are
                    // left as they were.
                    if (response.ErrorCode == Enums.ErrorCodes.NoError)
                    {
                        //Update sync status and photo changes flag and save profile in local DB
                        userData.IsProfilePhotoUpdated = false;
                        // Clearing IsProfilePhotoUpdated makes the next upload send an empty
                        // UserPhotoOperation until the photo changes again.
                        userData.IsSynced = true;
                        await new UserDatabase().UpdateUserProfileSyncStatusAsync(userData);
                        returnResult.RecordCount = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = Enums.ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors($"{_FILE_NAME}{nameof(SyncUserProfileToServerAsync)}()", ex);
            }
        }

        /// <summary>
        /// Get patient/provider details
        /// </summary>
        /// <param name="providerId">Set provider Id in case of fetching user profile</param>
        /// <returns></returns>
        public async Task<UserModel> GetUserProfileAsync(long providerId = 0, string userChatID = null)
        {
            ///Contains user details to be returned
            UserModel userDetails = new UserModel();
            try
            {
                // Passing a provider id or a chat id looks up any user type. With neither, the
                // lookup uses the signed-in user name read from secure storage and is limited to
                // the Patient type.
                if (providerId > 0 || !string.IsNullOrWhiteSpace(userChatID))
                {
                    userDetails = await new UserDatabase().GetUserDataAsync(providerId, null, Enums.UserType.AllTypes, userChatID).ConfigureAwait(false);
                }
                else
                {
                    userDetails = await new UserDatabase().GetUserDataAsync(0, await new SecureStorageService().Retrieve(PreferencesAndSecureStorageConstants.SS_USERNAME_KEY), Enums.UserType.Patient).ConfigureAwait(false);
                }
                // A null result from the database is returned as null, without an error code.
                if (userDetails != null)
                {
                    // Initials and age are only worked out for a patient fetched without a chat
                    // id. Age is the whole number of days since DOB divided by 365 with integer
                    // division: 10000 days gives "27".
                    if (userDetails?.UserType == Enums.UserType.Patient.ToString() && string.IsNullOrWhiteSpace(userChatID))
                    {
                        userDetails.UserNameInitials = GetInitialsAsync(userDetails.UserFullName);
                        userDetails.UserAge = ((DateTime.Now.Subtract(userDetails.DOB.DateTime).Days) / 365).ToString();
                    }
                    userDetails.ErrorCode = Enums.ErrorCodes.NoError;
                }
            }
            catch (Exception ex)
            {
                // When the lookup itself threw, this is the empty UserModel created above,
                // carrying only the error code and its description.
                userDetails.ErrorCode = Enums.ErrorCodes.ErrorWhileRetrievingRecords;
                userDetails.ErrorDescription = GetErrorDescription(userDetails.ErrorCode.ToString());
                LogErrors($"{_FILE_NAME}.{nameof(GetUserProfileAsync)}()", ex);
            }
            return userDetails;
        }

        /// <summary>
        /// Get patient/provider details
        /// </summary>
        public async Task GetUserDataAsync(UserDTO userDetails, Enums.UserType userTypes)
        {
            // Passes straight through to the database, which fills userDetails. Only an exception
            // changes ErrorCode here.
            try
            {
                ///Call datatbase method to get the user details.
                await new UserDatabase().GetUserDataAsync(userDetails, userTypes);
            }
            catch (Exception ex)
            {
                userDetails.ErrorCode = Enums.ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors($"{_FILE_NAME}.{nameof(GetUserDataAsync)}()", ex);
            }
        }

        /// <summary>
        /// Saves the user profile data
        /// </summary>
        /// <param name="userData">User data to be saved</param>
        /// <returns></returns>
        public async Task SaveUserProfileDataAsync(UserModel userData)
        {
            // Uses the single-argument SaveUserDataAsync. Errors show up only as ErrorCode on the
            // model passed in.
            try
            {
                /// save the user details
                await new UserDatabase().SaveUserDataAsync(userData);
            }
            catch (Exception ex)
            {
                userData.ErrorCode = Enums.ErrorCodes.ErrorWhileInsertingRecords;
                LogErrors($"{_FILE_NAME}.{nameof(SaveUserProfileDataAsync)}", ex);
            }
        }

        /// <summary>
        /// Updates the NHSLogoutTime or NHSLoginTime of user data
        /// </summary>
        /// <param name="userName">User name</param>
        /// <param name="updateTimeFor">Flag to deceide to update login or logout time</param>
        public async Task UpdateUserDataAsync(string userName, Enums.UpdateUserDataFor updateTimeFor, BaseDTO result)
        {
            // The database call reports through result. This method only overwrites ErrorCode when
            // an exception escapes.
            try
            {
                /// save the user details
                await new UserDatabase().UpdateUserDataAsync(userName, updateTimeFor, result);
            }
            catch (Exception ex)
            {
                result.ErrorCode = Enums.ErrorCodes.ErrorWhileInsertingRecords;
                LogErrors($"{_FILE_NAME}.{nameof(UpdateUserDataAsync)}()", ex);
            }
        }

        /// <summary>
        /// Method to validate whether date is valid date in current culture else return null
        /// </summary>
        /// <param name="dateValue">Value to check</param>
        /// <returns></returns>
        public async Task<string> ValidateDateStringAsync(string dateValue)
        {
            // The date must match the culture's short date pattern exactly. Under a culture whose
            // pattern is dd/MM/yyyy, "31/12/2020" passes and "12/31/2020" gives null. A passing
            // value is rewritten with ToShortDateString, which follows the current thread culture.
            try
            {
                CultureInfo culture = await new LanguageService().GetCultureInfoAsync();
                DateTime dateTimeResult = DateTime.Now;
                return DateTime.TryParseExact(dateValue, culture.DateTimeFormat.ShortDatePattern, culture, DateTimeStyles.None, out dateTimeResult) ? dateTimeResult.ToShortDateString() : null;
            }
            catch
            {
                // Any failure, including the culture lookup, gives null, the same answer as an
                // invalid date, and nothing is logged.
                return null;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the PATCH body as {"data":{"type":...,"id":...,...}}, with the profile fields as
        /// direct members of "data". The inner braces only group the writer calls and do not change
        /// the output. Both "id" and "ServerID" hold ServerUserID as a string.
        /// </summary>
        string MapUserProfileToJson(UserModel userData)
        {
            StringWriter stringWriter = new StringWriter();
            JsonTextWriter textWriter = new JsonTextWriter(stringWriter);

            ///Start writing to object
            textWriter.WriteStartObject();
            {
                textWriter.WritePropertyName("data");
                textWriter.WriteStartObject();
                {
                    ///Write data node
                    textWriter.WritePropertyName("type");
                    textWriter.WriteValue(EXmlDbTypes.UserProfile.ToString());
                    textWriter.WritePropertyName("id");
                    textWriter.WriteValue(userData.ServerUserID.ToString());

                    ///Write data element
                    textWriter.WritePropertyName("ServerID");
                    textWriter.WriteValue(userData.ServerUserID.ToString());

                    textWriter.WritePropertyName("UserLanguage");
                    textWriter.WriteValue(userData.UserLanguage);

                    textWriter.WritePropertyName("UserFirstName");
                    textWriter.WriteValue(userData.UserFirstName);

                    textWriter.WritePropertyName("UserMiddleName");
                    textWriter.WriteValue(userData.UserMiddleName);

                    textWriter.WritePropertyName("UserLastName");
                    textWriter.WriteValue(userData.UserLastName);

                    textWriter.WritePropertyName("UserFullName");
                    textWriter.WriteValue(userData.UserFullName);

                    textWriter.WritePropertyName("UserEmail");
                    textWriter.WriteValue(userData.UserEmail);

                    textWriter.WritePropertyName("UserMobileNumber");
                    textWriter.WriteValue(userData.UserMobileNumber);

                    textWriter.WritePropertyName("Gender");
                    textWriter.WriteValue(userData.Gender);

                    textWriter.WritePropertyName("DOB");
                    // JsonTextWriter writes the DateTimeOffset in ISO 8601 form by default, offset
                    // included.
                    textWriter.WriteValue(userData.DOB);

                    textWriter.WritePropertyName("UserCulture");
                    textWriter.WriteValue(userData.UserCulture);

                    textWriter.WritePropertyName("UserTimeZone");
                    textWriter.WriteValue(userData.UserTimeZone);

                    textWriter.WritePropertyName("UserLoginAlias");
                    textWriter.WriteValue(userData.UserLoginAlias);

                    textWriter.WritePropertyName("UserConversationContextMarker");
                    textWriter.WriteValue(userData.UserConversationContextMarker);

                    textWriter.WritePropertyName("UserPhotoOperation");
                    // The photo operation is only sent while a photo change is pending. Otherwise
                    // the value is an empty string.
                    textWriter.WriteValue(userData.IsProfilePhotoUpdated ? userData.UserPhotoOperation.ToString() : string.Empty);

                    textWriter.WritePropertyName("UserPhotoFileName");
                    textWriter.WriteValue(userData.UserPhotoFileName);

                    // Convert.ToString of a null array gives an empty string, so a missing photo
                    // leaves the property out. Any non-null array is written, and JsonTextWriter
                    // encodes byte arrays as base64.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(userData.UserPhoto)))
                    {
                        textWriter.WritePropertyName("UserPhotoBase64String");
                        textWriter.WriteValue(userData.UserPhoto);
                    }
                }
                // Closes "data". The next call closes the root object, and both must run before
                // the writer's text is complete.
                textWriter.WriteEndObject();
            }
            textWriter.WriteEndObject();

            return stringWriter.ToString();
        }

        /// <summary>
        /// Fills profileData with the signed-in patient's profile changed since lastSyncedDate. It
        /// does not catch exceptions, so they reach SyncProfilesFromServerAsync.
        /// </summary>
        async Task GetUserProfileFromServerAsync(UserDTO profileData, DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            ///Get profile pic size from settings
            string profilePicSize = await new SettingsService().GetSettingsValueByKeyAsync(ESettingsManagement.ProfilePicSizeKey.ToString());

            ServiceDTO response = new ServiceDTO();
            HttpService contextHttp = new HttpService();
            ///Parameters which are required by the method
            HttpRequestModel<List<KeyValuePair<string, string>>> request = new HttpRequestModel<List<KeyValuePair<string, string>>>()
            {
                CancellationToken = cancellationToken,
                URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync(ESettingsManagement.UserProfileUrlKey.ToString()),
                QueryParameters = new Dictionary<string, string>() { { "MaxHeight", profilePicSize }, { "MaxWidth", profilePicSize }, { "ModifiedSince", lastSyncedDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) } }
            };

            ///Invoke Service Call
            await contextHttp.GetAsync(response, request);
            // ErrorCode and ErrorDescription are copied even on success, so the caller always sees
            // the HTTP outcome.
            profileData.ErrorCode = response.ErrorCode;
            profileData.ErrorDescription = response.ErrorDescription;

            if (response.ErrorCode == Enums.ErrorCodes.NoError)
            {
                ///Check if response has valid results

                var serviceResponse = CheckServiceResponseDataAsync(response.Response);
                // Only items that have a ServerID are mapped. Names and the login alias are
                // trimmed, and a missing one stays null because of ?.Trim(). A missing DOB becomes
                // local midnight one year before today, and a DOB without an offset is read as
                // UTC. A blank photo operation becomes Unknown. Every mapped item is marked as
                // already synced.
                if (serviceResponse != null && serviceResponse.HasValues)
                {
                    ///Map data from serviceResult to data model 'profileData'
                    ///Filter the data from serviceResponse which contains 'ServerID' and then map the filetered data to 'profileData'
                    profileData.Users = serviceResponse.Where(dataItem => dataItem[EUserProfileProperty.ServerID.ToString()] != null).Select(dataItem =>
                    new UserModel()
                    {
                        UserType = Enums.UserType.Patient.ToString(),
                        UserName = Convert.ToString(dataItem[EUserProfileProperty.UserName.ToString()]),
                        /// Server assigned id for user
                        ServerUserID = (Int64)dataItem[EUserProfileProperty.ServerID.ToString()],
                        /// Login alias for the user
                        UserLoginAlias = Convert.ToString(dataItem[EUserProfileProperty.UserLoginAlias.ToString()])?.Trim(),
                        /// First name of the user
                        UserFirstName = Convert.ToString(dataItem[EUserProfileProperty.UserFirstName.ToString()])?.Trim(),
                        /// Middle name of the user, either blank string else given value
                        UserMiddleName = Convert.ToString(dataItem[EUserProfileProperty.UserMiddleName.ToString()])?.Trim(),
                        /// Last name of the user
                        UserLastName = Convert.ToString(dataItem[EUserProfileProperty.UserLastName.ToString()])?.Trim(),
                        /// First name + Middle name + Last name of the user
                        UserFullName = Convert.ToString(dataItem[EUserProfileProperty.UserFullName.ToString()])?.Trim(),
                        /// Language user prefers to communicate
                        UserLanguage = Convert.ToString((string)dataItem[EUserProfileProperty.UserLanguage.ToString()]),
                        /// M for male, F for female, I for inter sex
                        Gender = Convert.ToString(dataItem[EUserProfileProperty.Gender.ToString()]),
                        Address = Convert.ToString(dataItem[EUserProfileProperty.Address.ToString()]),
                        /// Mobile number of the user
                        UserMobileNumber = Convert.ToString(dataItem[EUserProfileProperty.UserMobileNumber.ToString()]),
                        ///Culture details of user
                        UserCulture = Convert.ToString((string)dataItem[EUserProfileProperty.UserCulture.ToString()]),
                        ///Contains user time zone based on culture
                        UserTimeZone = Convert.ToString(dataItem[EUserProfileProperty.UserTimeZone.ToString()]),
                        /// DOB of the user or client
                        DOB = !string.IsNullOrWhiteSpace((string)dataItem[EUserProfileProperty.DOB.ToString()]) ? DateTimeOffset.Parse((string)dataItem[EUserProfileProperty.DOB.ToString()], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal) : DateTimeOffset.Now.AddYears(-1).Date,
                        ///Contains patient photo if any
                        UserPhoto = dataItem[EUserProfileProperty.UserPhotoBase64String.ToString()] != null && Convert.ToString(dataItem[EUserProfileProperty.UserPhotoBase64String.ToString()]) != string.Empty ? Convert.FromBase64String(Convert.ToString(dataItem[EUserProfileProperty.UserPhotoBase64String.ToString()])) : null,
                        /// Email ID of the user
                        UserEmail = Convert.ToString(dataItem[EUserProfileProperty.UserEmail.ToString()]),
                        // contains conversation context marker for the last conversation
                        UserConversationContextMarker = Convert.ToString(dataItem[EUserProfileProperty.UserConversationContextMarker.ToString()]),
                        UserPhotoOperation = string.IsNullOrWhiteSpace(Convert.ToString(dataItem[EUserProfileProperty.UserPhotoOperation.ToString()])) ? Enums.UserPhotoOperation.Unknown : Convert.ToString(dataItem[EUserProfileProperty.UserPhotoOperation.ToString()]).ToEnum<Enums.UserPhotoOperation>(),
                        UserPhotoFileName = Convert.ToString(dataItem[EUserProfileProperty.UserPhotoFileName.ToString()]),
                        /// Chat user ID of the user
                        UserChatID = Convert.ToString(dataItem[EUserProfileProperty.UserChatParticipantID.ToString()]),
                        IsSynced = true
                    }).ToList();
                }
            }
        }
        /// <summary>
        /// Fills providersData with provider profiles changed since lastSyncedDate. It uses the
        /// same query shape as the professionals download but a different URL setting, and it keeps
        /// items keyed by ProviderID.
        /// </summary>
        async Task GetProviderProfilesFromServerAsync(UserDTO providersData, DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            ServiceDTO response = new ServiceDTO();
            HttpService contextHttp = new HttpService();
            ///Parameters which are required by the method
            HttpRequestModel<List<KeyValuePair<string, string>>> request = new HttpRequestModel<List<KeyValuePair<string, string>>>()
            {
                CancellationToken = cancellationToken,
                URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync(ESettingsManagement.ProviderProfileUrlWithoutBaseUrlKey.ToString()),
                ///Query parameters which are required by the method
                QueryParameters = new Dictionary<string, string>()
                {
                    { "include" , "Photo" },
                    { "ModifiedSince" , lastSyncedDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) },
                    { "MaxHeight" , await new SettingsService().GetSettingsValueByKeyAsync(ESettingsManagement.ProfilePicSizeKey.ToString()) },
                    { "MaxWidth" , await new SettingsService().GetSettingsValueByKeyAsync(ESettingsManagement.ProfilePicSizeKey.ToString()) },
                    { "page[size]" , "500" }
                }
            };

            ///Invoke Service Call
            await contextHttp.GetAsync(response, request);
            // The HTTP outcome is copied before the result is checked, so a failure reaches
            // SyncProfilesFromServerAsync with no Users list.
            providersData.ErrorCode = response.ErrorCode;
            providersData.ErrorDescription = response.ErrorDescription;

            if (response.ErrorCode == Enums.ErrorCodes.NoError)
            {
                ///Check if response has valid results
                var data = CheckServiceResponseDataAsync(response.Response);
                if (data != null && data.HasValues)
                {
                    // The culture is fetched once per response and handed to each mapped provider
                    // as its UserLanguage.
                    CultureInfo culture = await new UserPreferencesService().GetCultureInfoAsync();

                    ///Map data from serviceResult to data model 'ProvidersData'
                    providersData.Users = data
                       .Where(dataItem => dataItem[EProviderProfileProperty.ProviderID.ToString()] != null)
                       .Select(dataItem => MapProviderDataToModel(culture, dataItem)).ToList();
                }
            }
        }
        /// <summary>
        /// Maps one provider item. ProviderID supplies both ServerUserID and UserName, and UserType
        /// is taken from the item's ProviderType text instead of a fixed value.
        /// </summary>
        UserModel MapProviderDataToModel(CultureInfo culture, JToken dataItem)
        {
            ///Mapped the value to user model
            UserModel user = new UserModel()
            {
                ServerUserID = (Int64)dataItem[EProviderProfileProperty.ProviderID.ToString()],
                UserName = (string)dataItem[EProviderProfileProperty.ProviderID.ToString()],
                IsDeleted = (string.IsNullOrWhiteSpace((string)dataItem[EProviderProfileProperty._deleted.ToString()])) ? false : Convert.ToBoolean((string)dataItem[EProviderProfileProperty._deleted.ToString()]),
                UserType = (string)dataItem[EProviderProfileProperty.ProviderType.ToString()],
                IsSynced = true
            };
            // As with professionals, deleted providers keep only the id, type and flags.
            if (!user.IsDeleted)
            {
                user.Speciality = (string)dataItem[EProviderProfileProperty.RelationName.ToString()];
                user.UserFullName = ((string)dataItem[EProviderProfileProperty.Name.ToString()]).Trim();
                user.UserEmail = (string)dataItem[EProviderProfileProperty.Email.ToString()];
                user.UserLanguage = culture.Name;
                // Defaults when blank: patients may start communication, the relation is not
                // expired, and chat is allowed. A non-blank CanPatientStartCommunication or
                // IsRelationExpired must read true or false or Convert.ToBoolean throws.
                user.CanPatientStartCommunication = (string.IsNullOrWhiteSpace((string)dataItem[EProviderProfileProperty.CanPatientStartCommunication.ToString()])) ? true : Convert.ToBoolean((string)dataItem[EProviderProfileProperty.CanPatientStartCommunication.ToString()]);
                user.IsRelationExpired = (string.IsNullOrWhiteSpace((string)dataItem[EProviderProfileProperty.IsRelationExpired.ToString()])) ? false : Convert.ToBoolean((string)dataItem[EProviderProfileProperty.IsRelationExpired.ToString()]);
                // A non-blank ChatAllowed counts as allowed only when it equals "Yes" exactly, so
                // "yes" or "Y" turn chat off.
                user.IsChatAllowed = (string.IsNullOrWhiteSpace((string)dataItem[EProviderProfileProperty.ChatAllowed.ToString()])) ? true : ((string)dataItem[EProviderProfileProperty.ChatAllowed.ToString()] == "Yes");
                user.UserMobileNumber = (string)dataItem[EProviderProfileProperty.Phone.ToString()];
                var profilePhoto = JToken.Parse(dataItem.ToString())[EProviderProfileProperty.ProfessionalPhoto.ToString()];
                user.UserPhoto = profilePhoto != null && !string.IsNullOrWhiteSpace(profilePhoto.ToString()) ? Convert.FromBase64String(profilePhoto.ToString()) : null;
                // A missing or blank chat participant id is stored as null instead of an empty
                // string.
                var chatParticipantID = JToken.Parse(dataItem.ToString())[EProviderProfileProperty.ChatParticipantID.ToString()];
                user.UserChatID = chatParticipantID != null && !string.IsNullOrWhiteSpace(chatParticipantID.ToString()) ? chatParticipantID.ToString() : null;
            }
            return user;
        }
        #endregion
    }
}
