/*
 * Loads page resources and settings into two shared fields, then answers key lookups from them to
 * build date and time patterns, error text and labels. Callers must await GetPageResources or
 * GetPageSettings before any lookup; until then every lookup returns an empty string. It also
 * unwraps JSON service responses, maps error results, builds initials, and reports exceptions to
 * App Center Crashes in the background with connection type, device model and an encrypted user
 * name. Further helpers decide the app-lock timeout, compress picked media files and pick an icon
 * by file extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Plugin.Connectivity;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Forms;
using System.Globalization;
using Microsoft.AppCenter.Crashes;
using ZenlaFenSecurity;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.BusinessLogic
{
    public class BaseService
    {
        private const string _FILE_NAME = "BaseService";

        /// <summary>
        /// Replaced by a new instance on each GetPageResources call and read by every resource
        /// lookup of this instance, so derived services share one resource set per instance.
        /// </summary>
        public ResourceDTO _pageResources;
        public SettingsDTO _pageSettings;
        /// <summary>
        /// Get Date & Time format
        /// Time format depends on the User's Preference, Formats: '12' & '24'
        /// </summary>
        /// <param name="settingKey"> SettingKey to get Setting value </param>
        /// <returns>Date & Time format</returns>
        public string GetDateTimeFormat(string settingKey)
        {
            // The DateTimeFormatKey resource is a composite format with {0} for the date pattern
            // and {1} for the time pattern; if it were "{0} {1}" with "dd/MM/yyyy" and "HH:mm",
            // the result is "dd/MM/yyyy HH:mm". With no resources loaded the format is empty and
            // so is the result.
            return string.Format(GetResourceValueByKey("DateTimeFormatKey"), GetDateFormat(settingKey), GetTimeFormat());
        }

        public string GetDateFormat(string settingKey)
        {
            // Two-step lookup: the setting's value is itself a resource key, and that resource
            // holds the pattern, so both settings and resources must be loaded first.
            return GetResourceValueByKey(GetSettingValueByKey(settingKey));
        }

        public string GetTimeFormat()
        {
            // A missing, empty (resources not loaded yet) or unreadable "Is12HourFormatKey" counts
            // as false, so the 24-hour pattern is the fallback.
            return bool.TryParse(GetResourceValueByKey("Is12HourFormatKey"), out var is12Hour) && is12Hour ? GetResourceValueByKey("12HrTimeFormatKey") : GetResourceValueByKey("24HrTimeFormatKey");
        }

        /// <summary>
        /// Get application resource values.
        /// </summary>
        /// <param name="getCommonResources">get common resources or not.</param>
        /// <param name="groups">Resource keys list.</param>
        /// <returns></returns>
        protected async Task GetPageResources(bool getCommonResources = true, params string[] groups)
        {
            // A fresh DTO drops resources from any earlier call; ResourceService fills it in
            // place, and lookups made before this await completes see an empty list.
            _pageResources = new ResourceDTO();
            await new ResourceService().GetResourcesByGroupsAsync(_pageResources, getCommonResources, groups);
        }

        /// <summary>
        /// Get Resource Value by resource key.
        /// </summary>
        /// <param name="resourceKey">Resource key.</param>
        /// <returns>return resource value.</returns>
        protected string GetResourceValueByKey(string resourceKey)
        {
            // A null DTO, null list or empty list all make the comparison false and return an
            // empty string, but a key missing from a non-empty list returns null. With duplicate
            // keys the first match wins.
            if (_pageResources?.Resources?.Count > 0)
            {
                return _pageResources.Resources.FirstOrDefault(r => r.ResourceKey == resourceKey)?.ResourceValue;
            }
            return string.Empty;
        }

        /// <summary>
        /// Get application settings values.
        /// </summary>
        /// <param name="groups">Setting keys list.</param>
        /// <returns></returns>
        protected async Task GetPageSettings(params string[] groups)
        {
            // Fresh DTO per call, filled in place by SettingsService, same pattern as
            // GetPageResources.
            _pageSettings = new SettingsDTO();
            await new SettingsService().GetSettingsByGroupsAsync(_pageSettings, groups);
        }

        /// <summary>
        /// Get Setting Value by setting key.
        /// </summary>
        /// <param name="settingKey">Setting key.</param>
        /// <returns>return setting value.</returns>
        protected string GetSettingValueByKey(string settingKey)
        {
            // Same rules as the resource lookup: empty string when nothing is loaded, null for an
            // unknown key, first match for duplicates.
            if (_pageSettings?.Settings?.Count > 0)
            {
                return _pageSettings.Settings.FirstOrDefault(r => r.SettingsKey == settingKey)?.SettingsValue;
            }
            return string.Empty;
        }

        /// <summary>
        /// Get Error Description
        /// </summary>
        /// <param name="errorCodeResourceKey"> ErrorCode ResourceKey for ErrorCode Description</param>
        /// <returns>ErrorDescription</returns>
        protected string GetErrorDescription(string errorCodeResourceKey)
        {
            var errorDescription = GetResourceValueByKey(errorCodeResourceKey);
            // Covers both a null result (unknown key) and an empty one (resources not loaded).
            if (string.IsNullOrWhiteSpace(errorDescription))
            {
                errorDescription = "Error While Retrieving Records";
            }
            return errorDescription;
        }
        protected Newtonsoft.Json.Linq.JToken CheckServiceResponseDataAsync(string response)
        {
            // Blank input gives null rather than a parse error; text that is not valid JSON makes
            // Parse throw to the caller.
            var jsonResponseData = string.IsNullOrWhiteSpace(response) ? null : Newtonsoft.Json.Linq.JToken.Parse(response);
            // Only a top-level object with a "data" property is unwrapped, e.g. {"data":[...]}
            // yields the array; arrays and objects without "data" come back unchanged.
            if (jsonResponseData is Newtonsoft.Json.Linq.JObject jsonObject && jsonObject.ContainsKey("data"))
            {
                jsonResponseData = jsonResponseData["data"];
            }
            return jsonResponseData;
        }
        protected bool IsTokenError(BaseDTO response)
        {
            // These three codes are grouped so callers can tell a token problem apart from other
            // failures.
            return (response.ErrorCode == ErrorCodes.InvalidToken || response.ErrorCode == ErrorCodes.TokenFailed || response.ErrorCode == ErrorCodes.TokenRevoked);
        }

        protected void MapErrorResponse(BaseDTO returnResult, int recordCount, BaseDTO errorResponse)
        {
            // A null error response means success: only then is the record count written; on
            // failure RecordCount keeps its earlier value.
            if (errorResponse == null)
            {
                returnResult.ErrorCode = ErrorCodes.NoError;
                returnResult.RecordCount = recordCount;
            }
            else
            {
                returnResult.ErrorCode = errorResponse.ErrorCode;
            }
        }

        protected string GetInitialsAsync(string names)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(names))
                {
                    return string.Empty;
                }
                // Trimming makes the first and last parts non-empty, so double inner spaces only
                // add middle empty parts that are never read. "mary ann smith" gives "MS", "Cher"
                // gives "C".
                var nameArray = names.Trim().Split(new char[] { ' ' });
                return $"{nameArray[0].Substring(0, 1)}{(nameArray.Length > 1 ? nameArray[nameArray.Length - 1].Substring(0, 1) : string.Empty)}".ToUpper();
            }
            catch (Exception ex)
            {
                LogErrors("BaseService.GetInitialsAsync()", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Log errors and upload them to server.
        /// </summary>
        /// <param name="errorLocation">fileName with corresponding method name</param>
        /// <param name="exception">exception object</param>
        public void LogErrors(string errorLocation, Exception exception)
        {
            // Fire-and-forget: the caller returns at once, and the outer empty catch keeps a
            // failure in reporting from surfacing anywhere.
            _ = Task.Run(async () =>
            {
                try
                {
                    string userName;
                    // A failed or empty secure-storage read still lets the report go out, with an
                    // empty user name; a found name is encrypted before it is sent.
                    try
                    {
                        userName = await new SecureStorageService().Retrieve("UserNameKey");
                        if (!string.IsNullOrWhiteSpace(userName))
                        {
                            userName = EncryptString(userName);
                        }
                    }
                    catch
                    {
                        userName = string.Empty;
                    }
                    Crashes.TrackError(exception, new Dictionary<string, string>()
                    {
                        { "User Name", userName },
                        { "Error Location", errorLocation },
                        { "Log Time: ", DateTime.UtcNow.ToString() },
                        { "ConnectionType", GetConnectionType() },
                        { "DeviceModel", GetDeviceModel() }
                    });
                }
                catch (Exception) { }
            });
        }

        public bool CheckInternet()
        {
            return CrossConnectivity.Current.IsConnected;
        }

        private string GetConnectionType()
        {
            // Checked in a fixed order, so when several types are active the first in order wins:
            // Wifi, Cellular, WiMax, Other, Bluetooth. None of them gives "N/A".
            var type = CrossConnectivity.Current.ConnectionTypes;
            if (type.Contains(Plugin.Connectivity.Abstractions.ConnectionType.Wifi))
            {
                return Plugin.Connectivity.Abstractions.ConnectionType.Wifi.ToString();
            }
            else if (type.Contains(Plugin.Connectivity.Abstractions.ConnectionType.Cellular))
            {
                return Plugin.Connectivity.Abstractions.ConnectionType.Cellular.ToString();
            }
            else if (type.Contains(Plugin.Connectivity.Abstractions.ConnectionType.WiMax))
            {
                return Plugin.Connectivity.Abstractions.ConnectionType.WiMax.ToString();
            }
            else if (type.Contains(Plugin.Connectivity.Abstractions.ConnectionType.Other))
            {
                return Plugin.Connectivity.Abstractions.ConnectionType.Other.ToString();
            }
            else if (type.Contains(Plugin.Connectivity.Abstractions.ConnectionType.Bluetooth))
            {
                return Plugin.Connectivity.Abstractions.ConnectionType.Bluetooth.ToString();
            }
            return "N/A";
        }

        private string GetDeviceModel()
        {
            string deviceModel = string.Empty;
            deviceModel = Xamarin.Essentials.DeviceInfo.Model;
            return deviceModel;
        }

        private string EncryptString(string userName)
        {
            return DataCryptography.Encrypt(userName);
        }

        /// <summary>
        /// Contains no await and runs synchronously; the stored language preference value is used
        /// as the culture name, so an unknown name throws CultureNotFoundException.
        /// </summary>
        public async Task<CultureInfo> GetCultureInfoAsync()
        {
            var preferences = new UserPreferencesService().GetPreferencesByKey("UserPrefLanguage");
            var cultureInfo = new CultureInfo(preferences.Value);
            return cultureInfo;
        }

        public async Task<bool> IsAppLockReached(DateTimeOffset sleepDateTime)
        {
            var sleepIntervalTime = await new SettingsService().GetSettingsValueByKeyAsync("SleepTimeIntervalKey");
            // A blank setting falls back to 15 minutes; a non-numeric value throws
            // FormatException.
            var sleepIntervalTimeAsInt = string.IsNullOrWhiteSpace(sleepIntervalTime) ? Convert.ToInt32("15") : Convert.ToInt32(sleepIntervalTime);
            // Strictly greater: with a 15 minute interval, 16 minutes asleep locks, exactly 15
            // does not.
            if ((GenericMethods.GetUTCDateTime() - sleepDateTime).TotalMinutes > sleepIntervalTimeAsInt)
            {
                return true;
            }
            return false;
        }

        protected Tuple<byte[], byte[]> CompressFile(byte[] fileData, string fileName, double compressPercent, string orientation, double maxImageSize = 0)
        {
            // The platform compressor returns the pair of byte arrays, and the named file is
            // deleted once compression has run.
            var compressedData = DependencyService.Get<ICompression>().ResizeImage(fileData, compressPercent, fileName, orientation, maxImageSize);
            DependencyService.Get<IDataViewer>().DeleteFile(fileName);
            return compressedData;
        }

        public async Task<AttachmentModel> GetFileDetailsAsync(Plugin.Media.Abstractions.MediaFile mediaFile, double maxImageSize = 0)
        {
            AttachmentModel attachmentModel = new AttachmentModel();
            // Takes the last path segment and splits on dots: "/x/photo.jpg" gives extension "jpg"
            // and name "photo.jpg"; "my.photo.jpg" gives "my.jpg", and a name without a dot gives
            // "photo.photo".
            var fileDetail = mediaFile.Path.Split(new char[] { '/' }).Last().Split(new char[] { '.' });
            attachmentModel.FileExtension = fileDetail.Last();
            attachmentModel.FileName = $"{fileDetail.First()}.{attachmentModel.FileExtension}";
            using (var sourceStream = mediaFile.GetStream())
            {
                byte[] data = new byte[sourceStream.Length];
                await sourceStream.ReadAsync(data, 0, data.Length);
                var compressedData = CompressFile(data, attachmentModel.FileName, 0, string.Empty, maxImageSize);
                if (compressedData != null)
                {
                    // With maxImageSize 0 the unmodified bytes are kept as the original; otherwise
                    // the first array of the pair replaces them. If compression returns null, both
                    // files stay unset.
                    attachmentModel.OriginalFile = maxImageSize == 0 ? data : compressedData.Item1;
                    attachmentModel.CompressedFile = compressedData.Item2;
                }
            }
            return attachmentModel;
        }

        /// <summary>
        /// Get Resource Value by resource key.
        /// </summary>
        /// <param name="resourceKey">Resource key.</param>
        /// <returns>return resource value.</returns>
        public string GetResourceValuesByKey(ResourceDTO resources, string resourceKey)
        {
            if (resources?.Resources?.Count > 0)
            {
                return resources.Resources.FirstOrDefault(r => r.ResourceKey == resourceKey)?.ResourceValue;
            }
            return string.Empty;
        }

        public string GetIconByFileType(string fileType)
        {
            // Matches are case-sensitive and expect the extension without a dot, so "PDF" or
            // ".pdf" gets the no-extension icon.
            switch (fileType)
            {
                case "pdf":
                    return "TalmeDor.UK.Images.PDF-icon.svg";
                case "doc":
                case "docx":
                    return "TalmeDor.UK.Images.DOC-icon.svg";
                case "xlsx":
                case "xls":
                    return "TalmeDor.UK.Images.XLS-icon.svg";
                case "png":
                case "jpg":
                case "jpeg":
                    return "TalmeDor.UK.Images.IMG-icon.svg";
                default:
                    return "TalmeDor.UK.Images.No-extension-icon.svg";
            }
        }

    }
}
