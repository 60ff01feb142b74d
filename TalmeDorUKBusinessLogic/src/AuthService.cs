/*
 * Signs users in to a token server and keeps their credentials and per-user state on the device.
 * LoginAsync sends a password grant through PostRequestAsync. When the user or environment has
 * changed, it wipes the previous user's data through ClearOldUserDataAsync. It then stores the new
 * tokens and reports through the error code whether an SMS step or PIN setup comes next;
 * VerifySmsAsync finishes the SMS step. CheckEnvironmentAsync and DetermineServerAsync split an
 * optional "environment:" prefix off the username and save it as the SelectedEnvironment
 * preference, which GetSelectedURL reads. The methods share state through fixed
 * SecureStorageService keys and Xamarin.Essentials Preferences, and most report outcomes by
 * writing ErrorCode and ErrorDescription into a caller-supplied DTO, logging exceptions instead of
 * rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System.Threading.Tasks;
using TalmeDor.UK.DataAccess;
using System.Net.Http;
using Xamarin.Forms;
using System.Text;
using static TalmeDor.UK.Utilities.Enums;
using System.Globalization;
using Xamarin.Essentials;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;

namespace TalmeDor.UK.BusinessLogic
{
    public class AuthService : BaseService
    {
        /// <summary>
        /// Prefix for the method names passed to LogErrors, so log entries read like
        /// "AuthService.LoginAsync".
        /// </summary>
        string _FILE_NAME = "AuthService";

        /// <summary>
        /// Completes the multifactor grant by posting the SMS code with grant_type "multifactor",
        /// then replaces both stored tokens with the ones returned.
        /// </summary>
        async Task<ServiceDTO> PerformSmsVerificationServiceAsync(string loginId, string verificationCode, HttpClient httpClient)
        {
            var returnResult = new ServiceDTO();
            try
            {
                var httpService = new HttpService();

                List<KeyValuePair<string, string>> requestBody = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("grant_type", "multifactor"),
                    new KeyValuePair<string, string>("login_id", loginId),
                    new KeyValuePair<string, string>("factor2type", "SMS"),
                    new KeyValuePair<string, string>("factor2value", verificationCode)
                };

                var request = new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("VerifySmsCodeUrlKey"),
                    ContentToSend = requestBody,
                    ContentType = Enums.HttpContentType.FormEncoded,
                    AuthType = Enums.AuthorizationType.Basic
                };
                // PostAsync fills returnResult in place; if it reports an error, that code is left
                // as it is and the token handling below is skipped.
                await httpService.PostAsync(returnResult, request).ConfigureAwait(false);

                if (returnResult.ErrorCode == ErrorCodes.NoError)
                {
                    var content = returnResult.Response;
                    if (!string.IsNullOrWhiteSpace(content))
                    {
                        var jToken = JToken.Parse(content);
                        JToken accessTokenObject = jToken[@"access_token"];
                        JToken refreshTokenObject = jToken[@"refresh_token"];

                        // Both tokens must be present; a body missing either one falls through to
                        // NullServiceResponse, as does an empty body.
                        if (accessTokenObject != null && refreshTokenObject != null)
                        {
                            var statusAccessToken = await new SecureStorageService().Store("AccessTokenKey", accessTokenObject.ToString());
                            var statusRefreshToken = await new SecureStorageService().Store("RefreshTokenKey", refreshTokenObject.ToString());
                            // NoError is kept only if both secure-storage writes succeed; if
                            // either write fails, the result becomes WrongPinCode.
                            returnResult.ErrorCode = statusAccessToken == SecureStoreStatus.Success && statusRefreshToken == SecureStoreStatus.Success ? ErrorCodes.NoError : ErrorCodes.WrongPinCode;
                            return returnResult;
                        }
                    }
                    returnResult.ErrorCode = ErrorCodes.NullServiceResponse;
                }

            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileHttpPost;
                LogErrors($"{_FILE_NAME}.PerformSmsVerificationServiceAsync()", ex);
            }

            return returnResult;
        }

        /// <summary>
        /// Starts password recovery; the caller gets the outcome in result, with the
        /// environment-stripped username in CreatedBy and, when the server sends one, the security
        /// question in ErrorDescription.
        /// </summary>
        public async Task RecoverPasswordAsync(BaseDTO result, string username, string emailAddress, HttpClient httpClient)
        {
            try
            {
                // Runs first because it resolves the environment and writes the bare username into
                // result.CreatedBy, which the request below needs.
                await CheckEnvironmentAsync(result, username).ConfigureAwait(false);

                var userNameWithoutEnv = result.CreatedBy;

                // CheckEnvironmentAsync passes its "changed" flag back as the text "true" or
                // "false" in ErrorDescription; blank is read as false.
                var isEnvironmentChanged = !string.IsNullOrWhiteSpace(result.ErrorDescription) ? Convert.ToBoolean(result.ErrorDescription) : false;

                // Any environment error, or a blank username such as from input "prod:", stops
                // here with InputError before any request is sent.
                if (result.ErrorCode != ErrorCodes.NoError || string.IsNullOrWhiteSpace(userNameWithoutEnv))
                {
                    result.ErrorCode = ErrorCodes.InputError;
                    return;
                }

                var httpService = new HttpService();
                var response = new ServiceDTO();

                // The email address goes into the "password" field and into the Basic credential
                // as well, so the username and address pair identifies the account.
                List<KeyValuePair<string, string>> requestBody = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("username", userNameWithoutEnv),
                    new KeyValuePair<string, string>("password", emailAddress)
                };

                var request = new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("ForgotPasswordUrlKey"),
                    ContentToSend = requestBody,
                    ContentType = Enums.HttpContentType.FormEncoded,
                    AuthType =  Enums.AuthorizationType.Basic,
                    AuthToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", userNameWithoutEnv, emailAddress)))
                };

                await httpService.PostAsync(response,request);

                // Server error code and description are copied first; a security question found
                // below then overwrites the description.
                result.ErrorCode = response.ErrorCode;
                result.ErrorDescription = response.ErrorDescription;
                // Written again because the earlier assignment in result could be read by the
                // caller as the stripped username.
                result.CreatedBy = userNameWithoutEnv;

                if (!string.IsNullOrWhiteSpace(response.Response))
                {
                    // Parsing assumes a JSON object body; a non-JSON body throws and ends in
                    // ErrorWhileHttpPost through the catch.
                    JToken securityqQestion = JToken.Parse(response.Response)[@"securityQuestion"];
                    if (securityqQestion != null && !string.IsNullOrWhiteSpace(securityqQestion.ToString()))
                    {
                        result.ErrorDescription = securityqQestion.ToString();
                    }
                }

              
            }
            catch (Exception ex)
            {
                result.ErrorCode = ErrorCodes.ErrorWhileHttpPost;
                LogErrors($"{_FILE_NAME}.RecoverPasswordAsync", ex);
            }

        }

        /// <summary>
        /// Sends the new password, authenticating with Basic "username:resetToken"; the answer
        /// field is included only when securityQuestionAnswer is not blank.
        /// </summary>
        public async Task SetNewPasswordAsync(BaseDTO result, string username, string resetToken, string securityQuestionAnswer, string newPassword, HttpClient httpClient)
        {
            try
            {
                var response = new ServiceDTO();
                var httpService = new HttpService();

                var request = new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    ContentType = Enums.HttpContentType.FormEncoded,
                    AuthType = Enums.AuthorizationType.Basic,
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("SetNewPasswordUrlKey"),
                    AuthToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", username, resetToken))),
                    ContentToSend = !string.IsNullOrWhiteSpace(securityQuestionAnswer) ? new List<KeyValuePair<string, string>>()
                                {
                                    new KeyValuePair<string, string>("securityQuestionAnswer",securityQuestionAnswer),
                                    new KeyValuePair<string, string>("newPassword",newPassword)
                                 } : new List<KeyValuePair<string, string>>()
                                 {
                                      new KeyValuePair<string, string>("newPassword",newPassword)
                                 }
                };
                await httpService.PostAsync(response, request).ConfigureAwait(false);

                result.ErrorCode = response.ErrorCode;
                result.ErrorDescription = response.ErrorDescription;
            }
            catch (Exception ex)
            {
                result.ErrorCode = ErrorCodes.ErrorWhileHttpPost;
                LogErrors($"{_FILE_NAME}.SetNewPasswordAsync", ex);
            }
        }

        /// <summary>
        /// Posts any form-encoded grant to the access-token endpoint and maps the JSON reply onto
        /// an AccessToken; missing fields stay null through the ?. operators.
        /// </summary>
        public async Task<AccessToken> PostRequestAsync(List<KeyValuePair<string, string>> requestBody)
        {
            var accessTokenObj = new AccessToken();

            try
            {
                var response = new ServiceDTO();
                var httpService = new HttpService();

                var request = new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    ContentToSend = requestBody,
                    ContentType =  Enums.HttpContentType.FormEncoded,
                    AuthType = Enums.AuthorizationType.Basic,
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("AccessTokenUrlKey")
                };
                await httpService.PostAsync(response, request).ConfigureAwait(false);

                // Server error values are copied before parsing so that a failed call returns them
                // unchanged without touching the body.
                accessTokenObj.ErrorCode = response.ErrorCode;
                accessTokenObj.ErrorDescription = response.ErrorDescription;

                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    // A successful status with an empty body is reported as NullServiceResponse
                    // rather than as a token with no fields.
                    if (string.IsNullOrWhiteSpace(response.Response))
                    {
                        accessTokenObj.ErrorCode = ErrorCodes.NullServiceResponse;
                        return accessTokenObj;
                    }
                    // Each field reparses the same body; only the five named properties are read.
                    accessTokenObj.RefreshToken = JToken.Parse(response.Response)[@"refresh_token"]?.ToString();
                    accessTokenObj.Token = JToken.Parse(response.Response)[@"access_token"]?.ToString();
                    accessTokenObj.TwoFactorType = JToken.Parse(response.Response)[@"factor2type"]?.ToString();
                    accessTokenObj.TokenType = JToken.Parse(response.Response)[@"token_type"]?.ToString();
                    accessTokenObj.PhoneNumberEndsWith = JToken.Parse(response.Response)[@"phonenumber_endswith"]?.ToString();
                }
            }
            catch (Exception ex)
            {
                accessTokenObj.ErrorCode = ErrorCodes.ErrorWhileHttpPost;
                LogErrors($"{_FILE_NAME}.PostRequestAsync()", ex);

            }
            return accessTokenObj;
        }

        /// <summary>
        /// Returns true only when the server reply has IsStrongEnough equal to true; a null
        /// response, a missing property or any exception gives false.
        /// </summary>
        public async Task<bool> CheckPasswordStrengthAsync(string userName, string password, HttpClient httpClient)
        {
            try
            {
                var response = new ServiceDTO();
                var httpService = new HttpService();

                var request = new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    ContentType = Enums.HttpContentType.FormEncoded,
                    AuthType = Enums.AuthorizationType.Basic,
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("PasswordStrengthUrlKey"),
                    AuthToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", userName, password))),
                    ContentToSend = new List<KeyValuePair<string, string>>()
                    {
                      new KeyValuePair<string, string>("grant_type", "password"),
                      new KeyValuePair<string, string>("username", userName),
                      new KeyValuePair<string, string>("password", password)
                    }
                };

                await httpService.PostAsync(response, request).ConfigureAwait(false);

                // ToLower is needed because a JSON boolean converts to "True"; a missing property
                // throws here and the catch turns it into false.
                if (response.Response != null && JToken.Parse(response.Response)[@"IsStrongEnough"].ToString().ToLower() == "true")
                {
                    return true;
                }
            }catch(Exception ex)
            {
                LogErrors($"{_FILE_NAME}.CheckPasswordStrengthAsync()", ex);
            }

            return false;
        }

        /// <summary>
        /// Changes the password using the old password as the Basic credential; the returned
        /// ServiceDTO carries the server status, or ErrorWhileHttpPost if an exception occurred.
        /// </summary>
        public async Task<BaseDTO> ChangePasswordAsync(string userName, string oldPassword, string newPassword, HttpClient httpClient)
        {
            var response = new ServiceDTO();
            try
            {
                var httpService = new HttpService();
                var request = new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    ContentType =  Enums.HttpContentType.FormEncoded,
                    AuthType = Enums.AuthorizationType.Basic,
                    AuthToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", userName, oldPassword))),
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("ChangePasswordUrlKey"),
                    ContentToSend = new List<KeyValuePair<string, string>>()
                    {
                      new KeyValuePair<string, string>("newPassword", newPassword)
                    }
                };
                await httpService.PostAsync(response, request).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                response.ErrorCode = ErrorCodes.ErrorWhileHttpPost;
                LogErrors($"{_FILE_NAME}.ChangePasswordAsync()", ex);
            }

            return response;
        }

        /// <summary>
        /// Full local reset: clears database user data, cancels notifications and reinitializes
        /// sync, and only if that sync step reports NoError does it drop credentials and
        /// preferences.
        /// </summary>
        public async Task ClearOldUserDataAsync(BaseDTO returnResult)
        {
            try
            {
                //clean database locally
                await new DataSyncInfoDatabase().CleanUserDataAsync(returnResult);
                DependencyService.Get<INotificationService>().CancelAll();
                // This overwrites whatever code CleanUserDataAsync left in returnResult, so the
                // sync initialization decides the final result.
                returnResult.ErrorCode = (await new DataSyncService().InitializeDataSyncForDateTimeAsync(false)).ErrorCode;
                if (returnResult.ErrorCode == ErrorCodes.NoError)
                {
                    await ClearSecureStorage();
                    // Clearing PublicKey makes the next ValidateCertificate call store its
                    // built-in key again.
                    Preferences.Set("PublicKey", (string)null);
                    Preferences.Set("IsBiometericAuthPreferred", false);
                    new UserPreferencesService().UpdateAppLaunchStatus(AppLaunchStatus.Startup);
                }
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDeletingRecords;
                LogErrors($"{_FILE_NAME}.ClearOldUserDataAsync()", ex);
            }
        }

        /// <summary>
        /// Reset before a login: data is wiped when a different user logs in or the environment
        /// changed, and in every case the stored credentials are removed afterwards.
        /// </summary>
        public async Task ClearOldUserDataAsync(BaseDTO returnResult, string newUsername, bool isEnvironmentChanged)
        {
            try
            {
                var currentUserName = await new SecureStorageService().Retrieve("UserNameKey");

                // Uses a non-short-circuit OR, so both sides are evaluated; for example stored
                // "alice" with newUsername "bob" wipes data, while no stored user with an
                // unchanged environment does not.
                if ((!string.IsNullOrWhiteSpace(currentUserName) && newUsername != currentUserName) | isEnvironmentChanged)
                {
                    await new DataSyncInfoDatabase().CleanUserDataAsync(returnResult);
                    DependencyService.Get<INotificationService>().CancelAll();
                    // Unregisters push notifications with a new HttpClient and no cancellation;
                    // its result is overwritten by the sync step that follows.
                    await new PushNotificationService().UnregisterFromPushNotificationAsync(returnResult, new HttpClient(), System.Threading.CancellationToken.None);
                    returnResult.ErrorCode = (await new DataSyncService().InitializeDataSyncForDateTimeAsync(false)).ErrorCode;
                    // After an environment switch, master data is also reinitialized, and that
                    // call's error code replaces the previous one.
                    if (isEnvironmentChanged)
                    {
                        returnResult.ErrorCode = (await new DataSyncService().InitializeDataSyncForDateTimeAsync(isMasterInitialization: true)).ErrorCode;
                    }
                    new UserPreferencesService().UpdateAppLaunchStatus(AppLaunchStatus.Startup);
                }

                // With no stored username, as on a first login, the launch status is reset even
                // though no data was wiped.
                if (string.IsNullOrWhiteSpace(currentUserName))
                {
                    new UserPreferencesService().UpdateAppLaunchStatus(AppLaunchStatus.Startup);
                }
                // Runs whatever the branch above did, so old tokens, PIN and username are gone
                // before LoginAsync stores the new ones.
                await ClearSecureStorage();
                Preferences.Set("PublicKey", (string)null);
                Preferences.Set("IsBiometericAuthPreferred", false);
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDeletingRecords;
                LogErrors($"{_FILE_NAME}.ClearOldUserDataAsync()", ex);
            }
        }

        /// <summary>
        /// Checks the SMS code for the session LoginAsync started; on success it records the SMS
        /// time on the stored user.
        /// </summary>
        public async Task VerifySmsAsync(string verificationCode, BaseDTO result, HttpClient httpClient)
        {
            try
            {
                // The stored access token is what gets sent as login_id; without one the call
                // stops with InputError.
                var loginId = await new SecureStorageService().Retrieve("AccessTokenKey");
                if (string.IsNullOrWhiteSpace(loginId))
                {
                    result.ErrorCode = ErrorCodes.InputError;
                    return;
                }

                var enveloper = await PerformSmsVerificationServiceAsync(loginId, verificationCode, httpClient).ConfigureAwait(false);
                result.ErrorCode = enveloper.ErrorCode;
                if (result.ErrorCode == ErrorCodes.NoError)
                {
                    // UpdateUserDataAsync writes into the same result, so its outcome becomes the
                    // final code after a successful verification.
                    await new UserService().UpdateUserDataAsync(
                     (await new SecureStorageService().Retrieve("UserNameKey")), UpdateUserDataFor.SMSEnteredDateTime, result);
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = ErrorCodes.ErrorWhileHttpPost;
                LogErrors($"{_FILE_NAME}.VerifySmsAsync()", ex);
            }
        }

        /// <summary>
        /// Asks the server to send the SMS code again for the stored access token; a missing token
        /// is not checked and is sent as it is.
        /// </summary>
        public async Task ResendSmsAsync(BaseDTO result, HttpClient httpClient)
        {
            try
            {
                var loginId = await new SecureStorageService().Retrieve("AccessTokenKey");
                var response = new ServiceDTO();
                var request = new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("ResendSmsCodeUrlKey"),
                    ContentToSend = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("login_id", loginId) },
                    ContentType = Enums.HttpContentType.FormEncoded,
                    AuthType = Enums.AuthorizationType.Basic
                };
                await new HttpService().PostAsync(response, request).ConfigureAwait(false);

                result.ErrorCode = response.ErrorCode;
                result.ErrorDescription = response.ErrorDescription;
            }
            catch (Exception ex)
            {
                result.ErrorCode = ErrorCodes.ErrorWhileHttpPost;
                LogErrors($"{_FILE_NAME}.ResendSmsAsync()", ex);
            }
        }

        /// <summary>
        /// Chooses the start screen: PincodeLogin only when an access token, a PIN and at least one
        /// patient user record all exist, otherwise Login, and also Login on any exception.
        /// </summary>
        public async Task<UserAuthenticationStatus> CheckUserAuthenticationStatus()
        {
            var userState = UserAuthenticationStatus.Login;
            try
            {
                var accessTokenExist = !string.IsNullOrWhiteSpace(await new SecureStorageService().Retrieve("AccessTokenKey"));
                if (accessTokenExist)
                {
                    var userPinExist = !string.IsNullOrWhiteSpace(await new SecureStorageService().Retrieve("PinCodeKey"));
                    if (userPinExist)
                    {
                        UserDTO userInfo = new UserDTO();
                        await new UserDatabase().GetUserDataAsync(userInfo, UserType.Patient);
                        if (userInfo.ErrorCode == ErrorCodes.NoError)
                        {
                            if (userInfo.Users?.Count > 0)
                            {
                                userState = UserAuthenticationStatus.PincodeLogin;
                            }
                        }
                        userInfo = null;

                    }

                }
            }
            catch (Exception ex)
            {
                LogErrors($"{_FILE_NAME}.CheckUserAuthenticationStatus()", ex);
            }
            return userState;


        }

        /// <summary>
        /// Makes sure a database encryption key exists; an existing key is kept, so repeated calls
        /// do not replace it.
        /// </summary>
        public async Task<bool> GenerateEncriptionKey()
        {
            try
            {
                var key = await new SecureStorageService().Retrieve("DbEncryptionKey");
                if (string.IsNullOrWhiteSpace(key))
                {
                    // 32-character random string, stored under a key that ClearSecureStorage does
                    // not delete, so it survives user changes.
                    key = new GenericMethods().RandomString(32);
                    var storeStatus = await new SecureStorageService().Store("DbEncryptionKey", key, false);
                    if (storeStatus != SecureStoreStatus.Success)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                LogErrors($"{_FILE_NAME}.GenerateEncriptionKey()", ex);
                return false;
            }
        }

        /// <summary>
        /// Checks that the settings have a non-blank value for the environment name, blank meaning
        /// "prod", and stores it as SelectedEnvironment.
        /// </summary>
        async Task DetermineServerAsync(BaseDTO result, string environment = null)
        {
           
            environment = string.IsNullOrWhiteSpace(environment) ? "prod" : environment;

            // An environment with no settings entry, for example "foo" from input "foo:jane", ends
            // with InputError and leaves the preference unchanged.
            if (string.IsNullOrWhiteSpace(await new SettingsService().GetSettingsValueByKeyAsync(environment)))
            {
                result.ErrorCode = ErrorCodes.InputError;
                return;
            }
            var currentPreference = new UserPreferencesService().GetPreferencesByKey("SelectedEnvironment").Value;
            // ErrorDescription carries "false" when the environment is unchanged and "true" after
            // a switch; RecoverPasswordAsync reads this flag.
            if (currentPreference == environment)
            {
                result.ErrorCode = ErrorCodes.NoError;
                result.ErrorDescription = "false";

            }
            else
            {
                UserPreferencesModel pref = new UserPreferencesModel();
                pref.Key = "SelectedEnvironment";
                pref.Value = environment;
                new UserPreferencesService().SaveUserPreference(pref);
                // The save reports its status through pref, so a failed save is passed on to the
                // caller.
                result.ErrorCode = pref.ErrorCode;
                result.ErrorDescription = "true";
            }
        }

        /// <summary>
        /// Splits "environment:username" input; for "test:jane" the environment is "test" and
        /// CreatedBy becomes "jane", while "jane" alone uses "prod" and CreatedBy "jane".
        /// </summary>
        public async Task CheckEnvironmentAsync(BaseDTO result, string userName)
        {
            if (userName.Contains(":"))
            {
                // Only parts 0 and 1 are used, so in "a:b:c" the part "c" is dropped; input with a
                // colon always gives at least two parts.
                var userInput = userName.Split(Convert.ToChar(":"));
                await DetermineServerAsync(result, userInput.Length > 0 ? userInput[0].ToLower() : string.Empty);
                // On failure CreatedBy is not set, so callers must check ErrorCode before reading
                // it.
                if (result.ErrorCode == ErrorCodes.NoError)
                {
                    result.CreatedBy = userInput[1];
                    return;
                }
            }
            else
            {
                await DetermineServerAsync(result);
                if (result.ErrorCode == ErrorCodes.NoError)
                {
                    result.CreatedBy = userName;
                    return;
                }
            }
        }

        /// <summary>
        /// Looks up the settings value for the saved environment name and, when it is blank, falls
        /// back to the temporary URL preference.
        /// </summary>
        public async Task<string> GetSelectedURL()
        {
            var currentPreference = new UserPreferencesService().GetPreferencesByKey("SelectedEnvironment").Value;
            var url = await new SettingsService().GetSettingsValueByKeyAsync(currentPreference);
            if (string.IsNullOrWhiteSpace(url))
            {
                // Until the server's settings name the environment's address, the one entered on ServerUrl is used.
                return Preferences.Get(PreferencesAndSecureStorageConstants.PR_TEMP_URL, "https://sleepsupport.example/");
            }
            return url;
        }

        /// <summary>
        /// Stores the PIN and records PasscodeSetDateTime for the stored user; returns true only if
        /// both steps succeed.
        /// </summary>
        public async Task<bool> StorePasscodeAsync(string pincode)
        {
            try
            {
                if (await new SecureStorageService().Store("PinCodeKey", pincode) == SecureStoreStatus.Success)
                {
                    var response = new BaseDTO();
                    await new UserService().UpdateUserDataAsync((await new SecureStorageService().Retrieve("UserNameKey")), UpdateUserDataFor.PasscodeSetDateTime, response);
                    // If the PIN was saved but the date update fails, the result is false even
                    // though the new PIN stays in storage.
                    return response.ErrorCode == ErrorCodes.NoError;
                }
                return false;
            }
            catch(Exception ex)
            {
                LogErrors($"{_FILE_NAME}.StorePasscodeAsync()", ex);
                return false;
            }
          }

        /// <summary>
        /// Compares the trimmed input with the stored PIN exactly; with no stored PIN, or a null
        /// code that throws on Trim, the result is false.
        /// </summary>
        public async Task<bool> ValidatePasscodeAsync(string code)
        {
            try
            {
                var pinCode = await new SecureStorageService().Retrieve("PinCodeKey");
                if (!string.IsNullOrWhiteSpace(pinCode) && pinCode == code.Trim())
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                LogErrors($"{_FILE_NAME}.ValidatePasscode()", ex);
                return false;
            }
       }

        /// <summary>
        /// Runs the password grant and, on success, resets old data, stores the new session and
        /// tells the caller through ErrorCode whether SMS verification or PIN setup comes next.
        /// </summary>
        public async Task LoginAsync(string username, string password, bool isEnvironmentChanged, BaseDTO result, HttpClient httpClient)
        {
            try
            {
                AccessToken accessToken = await PostRequestAsync(new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("grant_type", "password"),
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("password", password)
                    }).ConfigureAwait(false);

                result.ErrorCode = accessToken.ErrorCode;
                result.ErrorDescription = accessToken.ErrorDescription;

                // A NoError reply without an access token leaves result with NoError and skips
                // everything below.
                if (accessToken.ErrorCode == ErrorCodes.NoError && !string.IsNullOrWhiteSpace(accessToken.Token))
                {
                    //clean old user data if user changed environment or username before recording new data
                    await ClearOldUserDataAsync(result, username, isEnvironmentChanged);
                    if (result.ErrorCode == ErrorCodes.NoError)
                    {
                        await new SecureStorageService().Store("AccessTokenKey", accessToken.Token);
                        await new SecureStorageService().Store("UserNameKey", username);
                        // A blank refresh token is stored as null rather than as an empty string.
                        await new SecureStorageService().Store("RefreshTokenKey", string.IsNullOrWhiteSpace(accessToken.RefreshToken) ? null : accessToken.RefreshToken);
                        await new UserService().UpdateUserDataAsync(username, UpdateUserDataFor.LoginDateTime, result);
                        if (result.ErrorCode == ErrorCodes.NoError)
                        {
                            // SMSAuthentication and Pincode act as step signals here rather than
                            // failures.
                            if (accessToken.TwoFactorType == "SMS")
                            {

                                result.ErrorCode = ErrorCodes.SMSAuthentication;
                                // Shows only the last four characters: "1234567" becomes "******
                                // 4567", while a value of four characters or fewer is shown whole;
                                // a null value throws and ends as ErrorWhileHttpPost.
                                result.ErrorDescription = accessToken.PhoneNumberEndsWith.Length > 4 ?
                                    "****** " + accessToken.PhoneNumberEndsWith.Substring(accessToken.PhoneNumberEndsWith.Length - 4, 4) :
                                    "****** " + accessToken.PhoneNumberEndsWith;
                                return;
                            }
                            result.ErrorCode = ErrorCodes.Pincode;
                            return;
                        }
                        return;
                    }
                    return;
                }


            }
            catch (Exception ex)
            {
                result.ErrorCode = ErrorCodes.ErrorWhileHttpPost;
                LogErrors($"{_FILE_NAME}.{nameof(LoginAsync)}", ex);
            }
        }

        /// <summary>
        /// Returns the lockout time still left: the configured minutes minus the time since the
        /// last wrong login, and zero when none is recorded.
        /// </summary>
        public async Task<TimeSpan> CheckBlockedStatusAsync()
        {
            var lastWrongLogin = new UserPreferencesService().GetPreferencesByKey("LastWrongLoginDateTimeKey");
            if (lastWrongLogin != null && lastWrongLogin.ErrorCode == ErrorCodes.NoError && !string.IsNullOrWhiteSpace(lastWrongLogin.Value))
            {
                // With DisableLoginTimeKey "15" and the last failure 5 minutes ago, the result is
                // 10 minutes; it goes negative once the lockout has passed, and the en-US culture
                // makes "1.5" parse as 1.5 minutes on any device.
                return TimeSpan.FromMinutes(Convert.ToDouble(await new SettingsService().GetSettingsValueByKeyAsync("DisableLoginTimeKey"), new CultureInfo("en-US"))).Subtract(GenericMethods.GetUTCDateTime().Subtract(DateTime.Parse(lastWrongLogin.Value)));
            }
            return TimeSpan.FromSeconds(0);

        }

        /// <summary>
        /// Deletes the session keys only; DbEncryptionKey is not in the list and stays.
        /// </summary>
        public async Task ClearSecureStorage()
        {
            await new SecureStorageService().Delete("AccessTokenKey", "PinCodeKey", "UserNameKey", "RefreshTokenKey", "DeviceHandleKey");
        }

        /// <summary>
        /// Certificate pinning check: true when pinning is disabled, otherwise only when the
        /// presented key string exactly matches the stored PublicKey.
        /// </summary>
        public bool ValidateCertificate(string certPublicString)
        {
            bool isValidCert = false;
            if (Preferences.Get("PublicKey", null) == null)
            {
                //For the scenario when user tries to change the public key while pinning is enable, it would fail. Correct old public key should be there to overwrite it
                //this section would only allow following to execute once only

                Preferences.Set("PublicKey", "3082010A0282010100C15AA034B29ADB08C3ED8FC423E62B6A1DC191C428D96D42A1D31C5074BBC4210EE836D56776962CB32365158E326E3DF35B20336C9F7BEB1DDDDC6CCF37E79FD19683CC4E8EAD655C3288375ACA33E3186B18AE22CAEF9EC36AC5DAEBC56E87BD9C5C3A5E944397520596E0B80E3113E8BAB7FDC382DCC9D501C90152E50F93DC559435F34CE9BD02AA6EED245ABA3BC70260A7D0B822A16E0D84ED5E4E9FD4AFD4885EA380C8F2711759C60DA7F0DD86C41ABE6649F49E67520F3FB13B97005F1A76912E4413C2A23EDC53B5115AEA5896ADEFF1510D1DC78579D503A9BF7A96858EF1E3D8691DE201249F7F90A95AF4C850BFAC19F7CC83FD9D79625B73D30203010001");
            }

            // Equals is exact and case-sensitive, so the presented string must use the same hex
            // casing as the stored key.
            isValidCert = !Preferences.Get("CertificatePiningEnableKey", false) || Preferences.Get("PublicKey", null).Equals(certPublicString);
            return isValidCert;
        }
    }
}
