/*
 * Downloads app settings and the privacy-message setting from the web API, stores them in local
 * tables, and reads them back for the rest of the app. A settings sync maps each changed row to a
 * SettingsModel. It then runs four SaveSettingsAsync calls at once, each taking a subset of groups
 * to its own database class, and copies any save failure onto the shared SettingsDTO. After
 * saving, the sync may raise a preference flag for style changes and re-verifies the settings
 * configuration. The read methods wrap the database calls, log any exception, and report failure
 * through an ErrorCode on the DTO or model instead of throwing. The privacy-message sync reads its
 * endpoint from a stored setting, so the URL is empty when that key is not stored.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TalmeDor.UK.BusinessLogic
{
    public class SettingsService : BaseService
    {
        #region Variables

        private const string _FILE_NAME = nameof(SettingsService);

        #endregion

        #region Methods

        /// <summary>
        /// To Sync Settings From Service
        /// </summary>
        /// <param name="returnResult"></param>
        /// <param name="httpClient"></param>
        /// <param name="lastSyncedDate"></param>
        /// <returns>
        /// returnResult
        /// </returns>
        internal async Task SyncSettingsFromServiceAsync(BaseDTO returnResult, HttpClient httpClient, DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            try
            {
                ServiceDTO response = new ServiceDTO();

                // The request asks only for rows changed since lastSyncedDate, sent as UTC with
                // milliseconds and a trailing Z. The invariant culture keeps digits and separators
                // the same whatever the device locale is.
                await new HttpService().GetAsync<List<KeyValuePair<String, String>>>(response, new HttpRequestModel<List<KeyValuePair<String, String>>>()
                {
                    CancellationToken = cancellationToken,
                    AuthType = AuthorizationType.Basic,
                    URLWithoutBaseURL = "jsonapi/Comps/Settings",
                    QueryParameters = new Dictionary<string, string>
                                        {
                                            {"MobileApp", Preferences.Get("AppName", null) },
                                            {"ModifiedSince", lastSyncedDate.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) },
                                            {"page[size]", BusinessLogicConstants.PAGE_SIZE_500 }
                                        }
                }, httpExceptionLogOnClient: false);

                // The HTTP result is copied first, so a failed request is still reported even
                // though every later step is skipped.
                returnResult.ErrorCode = response.ErrorCode;

                if (response.ErrorCode == Enums.ErrorCodes.NoError)
                {
                    // The token holds the data rows. A null or empty token means nothing changed,
                    // and control falls through to the closing verification.
                    JToken jsonResultToken = CheckServiceResponseDataAsync(response.Response);

                    if (jsonResultToken != null && jsonResultToken.HasValues)
                    {
                        SettingsDTO settingsData = new SettingsDTO
                        {
                            Settings = (from dataItem in jsonResultToken
                                        select new SettingsModel
                                        {
                                            // The explicit casts throw if a field has the wrong
                                            // type, for example a non-numeric id. A missing
                                            // _deleted becomes "false". Convert.ToBoolean accepts
                                            // "true" or "false" in any case, so "True" gives
                                            // IsDeleted true, while any other text throws
                                            // FormatException.
                                            SettingId = (long)dataItem["id"],
                                            GroupName = (string)dataItem["SettingGroup"],
                                            SettingsKey = (string)dataItem["SettingKey"],
                                            SettingsValue = (string)dataItem["Value"],
                                            IsDeleted = Convert.ToBoolean((string)dataItem["_deleted"] ?? "false", CultureInfo.InvariantCulture),
                                        }).ToList()
                        };

                        if (settingsData.Settings?.Count > 0)
                        {
                            // All four saves read the same settingsData at the same time, and each
                            // builds its own filtered list. The sync-group call passes two names
                            // and is routed by the first. The "AllGroups" call takes every row
                            // that the other three calls do not claim.
                            await Task.WhenAll(
                                SaveSettingsAsync(settings: settingsData, lastSyncedDate, "SyncFromServerGroup", "SyncToServerGroup"), //Sync Configurations Table
                                SaveSettingsAsync(settings: settingsData, lastSyncedDate, "DashboardPageGroup"), //Dashboard Settings Table
                                SaveSettingsAsync(settings: settingsData, lastSyncedDate, "CommonValidationGroup"), //Validation Table
                                SaveSettingsAsync(settings: settingsData, lastSyncedDate, "AllGroups") //Other Settings goes to Settings Table
                                ).ConfigureAwait(continueOnCapturedContext: false); //To complete all the parallel tasks

                            //To notify the app if color settings are changed in the server
                            if (settingsData.Settings.FirstOrDefault(x => x.GroupName == "StylesGroup"
                                                                                || x.GroupName == "LayoutStyleGroup"
                                                                                || x.GroupName == "SvgImageGroup"
                                                                                || x.GroupName == "CommonGroup") != null)
                            {
                                // A single changed row in any of these four groups sets the flag.
                                // This method only ever sets it to true.
                                Preferences.Set("IsColorSettingChanged", true);
                            }

                            // Verification runs only after all four saves have finished, so it
                            // sees the newly written rows.
                            await new SettingsDatabase().VerifySettingConfigAsync(settingsData).ConfigureAwait(continueOnCapturedContext: false);

                            // The save phase's error code replaces the HTTP NoError. It stays
                            // NoError unless some SaveSettingsAsync call copied a failure onto
                            // settingsData. RecordCount counts every mapped row, deleted ones
                            // included.
                            returnResult.ErrorCode = settingsData.ErrorCode;
                            returnResult.RecordCount = settingsData.Settings.Count;
                            // Returning here stops the closing verification below from running a
                            // second time on this path.
                            return;
                        }
                    }
                }

                //Refresh the Settings for app configuaration
                await new SettingsDatabase().VerifySettingConfigAsync(returnResult).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception ex)
            {
                // Any exception, including a bad field in one row, fails the whole sync as Error,
                // and nothing from that response is saved.
                returnResult.ErrorCode = Enums.ErrorCodes.Error;
                // The method name is passed so the log entry shows where the exception came from.
                LogErrors("SettingsService.SyncSettingsFromServiceAsync()", ex);
            }
        }

        /// <summary>
        /// To Sync Privacy Message Settings From Server
        /// </summary>
        /// <param name="returnResult"></param>
        /// <param name="httpClient"></param>
        /// <param name="lastSyncedDate"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        internal async Task SyncPrivacyMessageSettingsFromServerAsync(BaseDTO returnResult, HttpClient httpClient, DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            try
            {
                ServiceDTO response = new ServiceDTO();

                // The endpoint path comes from the locally stored setting and not from a fixed
                // string. Basic auth and the same ModifiedSince format are used as in the settings
                // sync.
                await new HttpService().GetAsync<List<KeyValuePair<String, String>>>(response, new HttpRequestModel<List<KeyValuePair<String, String>>>()
                {
                    CancellationToken = cancellationToken,
                    AuthType = AuthorizationType.Basic,
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("GetPrivacyMessageSettingsUrlKey"),
                    QueryParameters = new Dictionary<string, string>
                                    {
                                        { "MobileApp", Preferences.Get("AppName", null) },
                                        { "page[size]", BusinessLogicConstants.PAGE_SIZE_500 },
                                        { "ModifiedSince", lastSyncedDate.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) }
                                    }
                }, httpExceptionLogOnClient: false);

                returnResult.ErrorCode = response.ErrorCode;

                if (response.ErrorCode == Enums.ErrorCodes.NoError)
                {
                    JToken jsonResultToken = CheckServiceResponseDataAsync(response.Response);

                    if (jsonResultToken != null && jsonResultToken.HasValues && jsonResultToken.Count() > 0)
                    {
                        // Only the first returned row is used, and any further rows are ignored.
                        JToken jsonResult = jsonResultToken[BusinessLogicConstants.TABLE_INDEX_ZERO];
                        // The ID is always 1, so every sync writes the same single record.
                        // IsPrivacyMessageEnabled is true only when the field's text equals
                        // BusinessLogicConstants.ONE, and a missing field gives false. A missing
                        // SecondsToShowPrivacyMessage converts to 0, while non-numeric text throws
                        // and ends up in the catch.
                        PrivacyMessageSettingModel privacyMessageSetting = new PrivacyMessageSettingModel
                        {
                            PrivacyMessageSettingID = 1,
                            IsPrivacyMessageEnabled = (string)jsonResult["IsPrivacyMessageEnabled"] == BusinessLogicConstants.ONE,
                            SecondsToShowPrivacyMessage = Convert.ToInt64((string)jsonResult["SecondsToShowPrivacyMessage"], CultureInfo.InvariantCulture),
                            PrivacyMessage = (string)jsonResult["PrivacyMessage"]
                        };

                        // The save's own error code is taken next. RecordCount is 1 only when a
                        // row was received and this point was reached.
                        await new SettingsDatabase().SavePrivacyMessageSettingsAsync(privacyMessageSetting).ConfigureAwait(continueOnCapturedContext: false);
                        returnResult.ErrorCode = privacyMessageSetting.ErrorCode;
                        returnResult.RecordCount = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, in the request, the parsing or the save, is reported as a plain
                // Error.
                returnResult.ErrorCode = Enums.ErrorCodes.Error;
                LogErrors("SettingsService.SyncPrivacyMessageSettingsFromServerAsync()", ex);
            }
        }

        /// <summary>
        /// To Save Settings From Service
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="lastSyncedDate"></param>
        /// <param name="groupName"></param>
        /// <returns>
        /// 
        /// </returns>
        private async Task SaveSettingsAsync(SettingsDTO settings, DateTimeOffset lastSyncedDate, params string[] groupName)
        {
            // For "AllGroups" the list keeps every row outside the four routed groups, including
            // rows with no group name. Otherwise it keeps rows whose group is one of the given
            // names. For example, the pair "SyncFromServerGroup" and "SyncToServerGroup" picks the
            // rows of both groups.
            SettingsDTO settingsData = new SettingsDTO()
            {
                Settings = groupName.Contains("AllGroups") ?
                            settings.Settings.Where(c => c.GroupName != "SyncFromServerGroup"
                                                        && c.GroupName != "SyncToServerGroup"
                                                        && c.GroupName != "DashboardPageGroup"
                                                        && c.GroupName != "CommonValidationGroup").ToList()
                            : settings.Settings.Where(c => groupName.Contains(c.GroupName)).ToList()
            };

            // Deleted rows are gathered from every group, not only this call's groups. This lets
            // each of the four stores receive every deletion.
            var deletedConfigs = settings.Settings.Where(x => x.IsDeleted)?.ToList();

            if (deletedConfigs?.Count > 0)
            {
                if (settingsData.Settings?.Count > 0)
                {
                    // A deleted row that belongs to this call's groups is already in the list, so
                    // after this step it appears twice.
                    settingsData.Settings.AddRange(deletedConfigs);
                }
                else
                {
                    // With no matching live rows, the list holds only the deletions, so the store
                    // is still called to process them.
                    settingsData.Settings = deletedConfigs;
                }
            }

            // When there is nothing to write, the store is not called and settings.ErrorCode is
            // left unchanged.
            if (settingsData.Settings?.Count > 0)
            {
                // Routing uses only the first name. "AllGroups" falls to the default case, so it
                // goes to the general settings table.
                switch (groupName.First())
                {
                    case "SyncFromServerGroup":
                    case "SyncToServerGroup":

                        await new SyncConfigurationsDatabase().SaveSyncConfigurationAsync(settingsData, lastSyncedDate).ConfigureAwait(continueOnCapturedContext: false);
                        break;

                    case "DashboardPageGroup":

                        await new DashboardSettingsDatabase().SaveDashboardSettingsAsync(settingsData, lastSyncedDate).ConfigureAwait(continueOnCapturedContext: false);
                        break;

                    case "CommonValidationGroup":

                        await new ValidationDatabase().SaveValidationsAsync(settingsData, lastSyncedDate).ConfigureAwait(continueOnCapturedContext: false);
                        break;

                    default:

                        await new SettingsDatabase().SaveAppSettingsAsync(settingsData, lastSyncedDate).ConfigureAwait(continueOnCapturedContext: false);
                        break;
                }

                // Only a failure is copied back to the shared DTO. Because of this, a later
                // successful save in a parallel call never overwrites an earlier failure with
                // NoError.
                if (settingsData.ErrorCode != Enums.ErrorCodes.NoError)
                {
                    settings.ErrorCode = settingsData.ErrorCode;
                }
            }
        }

        /// <summary>
        /// To Get Settings Value By key
        /// </summary>
        /// <returns></returns>
        public async Task<String> GetSettingsValueByKeyAsync(string settingkey)
        {
            try
            {
                SettingsDatabase settingsDB = new SettingsDatabase();
                var result = await settingsDB.GetSettingAsync(settingkey).ConfigureAwait(continueOnCapturedContext: false);
                // Both a missing setting and a null value give an empty string. Callers such as
                // CheckAppUpdateAsync treat the empty string as "not set".
                return result?.SettingsValue ?? string.Empty;
            }
            catch (Exception ex)
            {
                LogErrors("SettingsService.GetSettingsValueByKeyAsync()", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// To Get Settings by Key
        /// </summary>
        /// <returns></returns>
        public async Task<SettingsModel> GetSettingsByKeyAsync(string settingkey)
        {
            SettingsModel settingsData = new SettingsModel();

            try
            {
                SettingsDatabase settingsDB = new SettingsDatabase();
                var result = await settingsDB.GetSettingAsync(settingkey).ConfigureAwait(continueOnCapturedContext: false);
                // When the key is not found, a new empty model is returned with its default error
                // code, not ErrorWhileRetrievingRecords.
                settingsData = result ?? settingsData;
            }
            catch (Exception ex)
            {
                // This code is set on the empty model created above, so callers always receive a
                // non-null model.
                settingsData.ErrorCode = Enums.ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors("SettingsService.GetSettingsByKeyAsync()", ex);
            }

            return settingsData;
        }

        /// <summary>
        /// To Get Configurations by groups
        /// </summary>
        /// <param name="settingsData"></param>
        /// <param name="groups"></param>
        /// <returns></returns>
        public async Task GetSettingsByGroupsAsync(SettingsDTO settingsData, params String[] groups)
        {
            try
            {
                // The database call fills settingsData itself. Only a thrown exception sets
                // ErrorWhileRetrievingRecords here.
                await new SettingsDatabase().GetSettingsAsync(settingsData, groups).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception ex)
            {
                // Callers should check settingsData.ErrorCode, because this method returns nothing
                // and never rethrows.
                settingsData.ErrorCode = Enums.ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors("SettingsService.GetSettingsByGroupsAsync()", ex);
            }
        }

        /// <summary>
        /// To Get Sync Configurations
        /// </summary>
        /// <param name="syncConfigurationData"></param>
        /// <param name="syncGroups"></param>
        /// <returns></returns>
        public async Task GetSyncConfigurationsAsync(SyncConfigurationDTO syncConfigurationData, Pages pageName, bool isFirstTime, params ServiceSyncGroups[] syncGroups)
        {
            try
            {
                // The using block disposes the database object even if the query throws.
                using (SyncConfigurationsDatabase syncConfigurationsDB = new SyncConfigurationsDatabase())
                {
                    await syncConfigurationsDB.GetSyncConfigurationsAsync(syncConfigurationData, pageName, isFirstTime, syncGroups).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            catch (Exception ex)
            {
                // A failure is reported on the DTO passed in, so the caller checks ErrorCode
                // rather than catching an exception.
                syncConfigurationData.ErrorCode = Enums.ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors("SettingsService.GetSyncConfigurationsAsync()", ex);
            }
        }

        /// <summary>
        /// To Check App Update
        /// </summary>
        /// <returns>
        /// bool 
        /// true--app is updated
        /// false--app is not updated
        /// </returns>
        public async Task<bool> CheckAppUpdateAsync()
        {
            try
            {
                // An empty or whitespace value means the version is unknown, and the method
                // returns false without parsing.
                String versionInfo = await GetSettingsValueByKeyAsync("CurrentAppVersionValueKey").ConfigureAwait(continueOnCapturedContext: false);

                if (string.IsNullOrWhiteSpace(versionInfo))
                    return false;

                // The en-US culture makes '.' the decimal separator on every device, so "3.5"
                // parses as 3.5. Because en-US treats a comma as a group separator, "3,5" parses
                // as 35. The result is true whenever the stored number differs from VERSION_NO_2,
                // and unparseable text throws and returns false.
                return !(BusinessLogicConstants.VERSION_NO_2 == Convert.ToDouble(versionInfo, new CultureInfo("en-US")));
            }
            catch (Exception ex)
            {
                LogErrors("SettingsService.CheckAppUpdateAsync()", ex);
                // Any error counts as "no update", so a broken setting never triggers the update
                // path.
                return false;
            }
        }

        /// <summary>
        /// To Verify Settings Config
        /// </summary>
        /// <param name="configData"></param>
        /// <returns></returns>
        public async Task VerifySettingsConfigAsync(BaseDTO configData)
        {
            try
            {
                // This is the same verification the settings sync runs. Here it is exposed so
                // callers can refresh the configuration without syncing.
                await new SettingsDatabase().VerifySettingConfigAsync(configData).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception ex)
            {
                LogErrors("SettingsService.VerifySettingConfigAsync()", ex);
                // ErrorWhileRetrievingRecords is set on the DTO passed in after logging, so the
                // caller sees the failure through ErrorCode.
                configData.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
            }
        }

        /// <summary>
        /// To get Privacy Message Settings
        /// </summary>
        /// <returns>
        /// Privacy Message Setting Model
        /// </returns>
        public async Task<PrivacyMessageSettingModel> GetPrivacyMessageSettingAsync()
        {
            PrivacyMessageSettingModel privacyMessageSetting = new PrivacyMessageSettingModel();

            try
            {
                // The value returned by the database replaces the placeholder. That placeholder is
                // kept only for the failure path below.
                privacyMessageSetting = await new SettingsDatabase().GetPrivacyMessageSettingAsync().ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception ex)
            {
                LogErrors("SettingsService.GetPrivacyMessageSettingAsync()", ex);
                // On failure the empty placeholder is returned with ErrorWhileRetrievingRecords, so callers never
                // receive null from a thrown lookup.
                privacyMessageSetting.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
            }

            // The result is either the database's model or the placeholder carrying the error code
            // set in the catch.
            return privacyMessageSetting;
        }

        #endregion
    }
}
