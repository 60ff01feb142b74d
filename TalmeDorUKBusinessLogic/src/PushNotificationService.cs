/*
 * Registers and unregisters the device for push notifications against two different back ends. The
 * first RegisterDeviceAsync posts device details and a tag list to a notification service whose
 * URL, client credentials and hub id are read through GetSettingValueByKey. It skips the call when
 * the handle equals the one kept in secure storage from the last successful registration. The
 * second RegisterDeviceAsync and UnregisterFromPushNotificationAsync post hand-built JSON to URLs
 * from settings with bearer authorization, and they share the NotificationTokenChangedKey
 * preference: unregistering sets it, and registering posts only while it is set and clears it on
 * success. Every public method catches exceptions and reports them as ErrorCodes.Error in the
 * result it returns or fills, instead of throwing.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Acr.DeviceInfo;
using Newtonsoft.Json;
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using DeviceInfo = Acr.DeviceInfo.DeviceInfo;

namespace TalmeDor.UK.BusinessLogic
{
    public class PushNotificationService : BaseService
    {
        private const string _FILE_NAME = "PushNotificationService";

        /// <summary>
        /// Returns a new NoError BaseDTO with no network call when the handle is unchanged.
        /// Otherwise it returns the server's result, or a result with ErrorCode Error if anything
        /// throws.
        /// </summary>
        public async Task<BaseDTO> RegisterDeviceAsync(string deviceHandle, PushNotificationServerType pns, HttpClient httpClient, CancellationToken cancellationToken)
        {
            var result = new BaseDTO();
            try
            {
                var devHandle = await new SecureStorageService().Retrieve("DeviceHandleKey");
                // Ordinal comparison means a handle that differs only in letter case counts as
                // new. A stored value that differs or is null never matches. A null deviceHandle
                // throws here and ends in the catch as Error.
                if (deviceHandle.Equals(devHandle, StringComparison.Ordinal))
                {
                    return result;
                }

                // Loads the NotificationGroup page settings before the GetSettingValueByKey
                // lookups below.
                await GetPageSettings(new string[] { "NotificationGroup" });
                var user = await new UserService().GetUserProfileAsync();
                var httpService = new HttpService();

                // The hub id goes through Convert.ToInt32, so a null setting becomes 0 and
                // non-numeric text throws into the catch. The tags join the configured user tags,
                // the OS name, the user name and the user type with commas and lower-case them.
                // For example, "app", iOS, "User1" and Patient give "app,ios,user1,patient".
                // RequiresAuthToken is off, and the client identifier and secret are taken from
                // settings.
                result = await httpService.PostDataAsync<DeviceRegisterRequestModel, BaseDTO>(new HttpRequestModel<DeviceRegisterRequestModel>
                {
                    URLWithoutBaseURL = string.Empty,
                    ContentToSend = new DeviceRegisterRequestModel()
                    {
                        DeviceHandle = deviceHandle,
                        PNS = pns,
                        HubID = Convert.ToInt32(GetSettingValueByKey("NotificationHubIdKey")),
                        Tags = string.Format("{0},{1},{2},{3}", GetSettingValueByKey("NotificationUserTagsKey"), DeviceInfo.Hardware.OS.ToString(), user.UserName, user.UserType).ToLower(),
                        UserName = user.UserName,
                        DeviceUniqueId = DeviceInfo.Hardware.DeviceId,
                        DeviceModel = DeviceInfo.Hardware.Model,
                        DeviceOS = DeviceInfo.Hardware.OS.ToString(),
                        DeviceDetails = DeviceInfo.Hardware.Manufacturer
                    },
                    RequiresAuthToken = false,
                    BaseURL = GetSettingValueByKey("NotificationServiceUrlKey"),
                    ClientIdentifier = GetSettingValueByKey("NotificationClientIdKey"),
                    ClientSecret = GetSettingValueByKey("NotificationClientSecretKey"),
                    CancellationToken = cancellationToken
                });
                // The handle is stored only after success, so a failed attempt is retried on the
                // next call with the same handle.
                if (result.ErrorCode == ErrorCodes.NoError)
                {
                    await new SecureStorageService().Store("DeviceHandleKey", deviceHandle);
                }
            }
            catch (Exception ex)
            {
                // result may already hold the server response here; only its ErrorCode is
                // overwritten.
                result.ErrorCode = ErrorCodes.Error;
                LogErrors("PushNotificationService.RegisterDeviceAsync()", ex);
            }
            return result;
        }

        /// <summary>
        /// Posts only while NotificationTokenChangedKey is set; otherwise it returns NoError at
        /// once without a request. The ServiceDTO is passed to PostAsync, which reports its outcome
        /// through it, and is then returned.
        /// </summary>
        public async Task<BaseDTO> RegisterDeviceAsync(string deviceHandle, string deviceType, string notificationType, CancellationToken cancellationToken, HttpClient httpClient)
        {
            var response = new ServiceDTO
            {
                ErrorCode = ErrorCodes.NoError
            };

            try
            {
                // The default is false, so a device that has never set the flag does not register
                // here.
                if (Preferences.Get("NotificationTokenChangedKey", false))
                {
                    await new HttpService().PostAsync<string>(response, new HttpRequestModel<string>
                    {
                        URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("RegisterDeviceForNotificationUrlKey"),
                        ContentToSend = RegisterNotificationJson(deviceHandle, deviceType, notificationType),
                        AuthType = AuthorizationType.Bearer,
                        ContentType = HttpContentType.Json,
                        CancellationToken = cancellationToken
                    });
                    if (response.ErrorCode == ErrorCodes.NoError)
                    {
                        // Clearing the flag stops repeat posts until
                        // UnregisterFromPushNotificationAsync sets it again.
                        Preferences.Set("NotificationTokenChangedKey", false);
                    }
                }
            }
            catch (Exception ex)
            {
                response.ErrorCode = ErrorCodes.Error;
                LogErrors("PushNotificationService.RegisterDeviceAsync", ex);
            }

            return response;
        }

        /// <summary>
        /// Reports into the caller's returnResult instead of returning a value. The caller must
        /// pass a non-null object, since even the catch writes to it.
        /// </summary>
        public async Task UnregisterFromPushNotificationAsync(BaseDTO returnResult, HttpClient httpClient, CancellationToken cancellationToken)
        {
            try
            {
                var response = new ServiceDTO();

                // Sends the token saved under NotificationTokenKey, or an empty string if none is
                // saved. The device type is Apple on iOS and Android on every other platform.
                await new HttpService().PostAsync<string>(response, new HttpRequestModel<string>
                {
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("UnRegisterDeviceForNotificationUrlKey"),
                    ContentToSend = UnregisterNotificationJson(Preferences.Get("NotificationTokenKey", string.Empty), Device.RuntimePlatform == Device.iOS ? "Apple" : "Android"),
                    AuthType = AuthorizationType.Bearer,
                    ContentType = HttpContentType.Json,
                    CancellationToken = cancellationToken
                });

                // Both the code and the description are copied, so the caller sees the server's
                // message.
                returnResult.ErrorCode = response.ErrorCode;
                returnResult.ErrorDescription = response.ErrorDescription;

                if (returnResult.ErrorCode == ErrorCodes.NoError)
                {
                    // Marks the token as changed so the next flag-gated RegisterDeviceAsync posts
                    // a fresh registration.
                    Preferences.Set("NotificationTokenChangedKey", true);
                }
            }
            catch (Exception ex)
            {
                // ErrorDescription is left as it was, which may already be copied from the
                // response.
                returnResult.ErrorCode = ErrorCodes.Error;
                LogErrors("PushNotificationService.UnregisterFromPushNotificationAsync", ex);
            }
        }

        /// <summary>
        /// Produces
        /// {"data":{"type":"MobileNotificationRegister","ApplicationID":"RENVEVAN","DeviceID":...,"DeviceType":...,"NotificationType":...}}.
        /// Property names and order must match what the server expects.
        /// </summary>
        private string RegisterNotificationJson(string deviceHandle, string deviceType, string notificationType)
        {
            var sw = new StringWriter();
            var jw = new JsonTextWriter(sw);
            // Newtonsoft writes each argument as an escaped JSON string; a null argument becomes
            // JSON null rather than an empty string.
            jw.WriteStartObject();
            jw.WritePropertyName("data");
            jw.WriteStartObject();
            jw.WritePropertyName("type");
            jw.WriteValue("MobileNotificationRegister");
            jw.WritePropertyName("ApplicationID");
            jw.WriteValue("RENVEVAN");
            jw.WritePropertyName("DeviceID");
            jw.WriteValue(deviceHandle);
            jw.WritePropertyName("DeviceType");
            jw.WriteValue(deviceType);
            jw.WritePropertyName("NotificationType");
            jw.WriteValue(notificationType);
            jw.WriteEndObject();
            jw.WriteEndObject();

            return sw.ToString();
        }

        /// <summary>
        /// Builds the unregister body with the same nesting as RegisterNotificationJson, but with
        /// type MobileNotificationUnregister and no NotificationType property.
        /// </summary>
        private string UnregisterNotificationJson(string oldDeviceHandle, string deviceType)
        {
            var sw = new StringWriter();
            var jw = new JsonTextWriter(sw);
            jw.WriteStartObject();
            jw.WritePropertyName("data");
            jw.WriteStartObject();
            jw.WritePropertyName("type");
            jw.WriteValue("MobileNotificationUnregister");
            jw.WritePropertyName("ApplicationID");
            jw.WriteValue("RENVEVAN");
            jw.WritePropertyName("DeviceID");
            jw.WriteValue(oldDeviceHandle);
            jw.WritePropertyName("DeviceType");
            jw.WriteValue(deviceType);
            jw.WriteEndObject();
            jw.WriteEndObject();

            return sw.ToString();
        }
    }
}
