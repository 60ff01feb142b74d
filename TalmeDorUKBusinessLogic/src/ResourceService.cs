/*
 * Downloads localized resource entries from the server into the local resource database, then
 * serves them back by key, by group or by language. SyncResourcesFromServerAsync builds one GET
 * request from a settings-stored URL, the stored app name, the user's language preference and a
 * modified-since timestamp. It maps the returned JSON items to ResourceModel records and hands
 * them to ResourceDatabase together with that same timestamp. When nothing usable comes back, it
 * falls back to verifying the resource configuration instead. Every method catches its own
 * exceptions and logs them through the inherited LogErrors, so callers learn the outcome from
 * returned defaults or from the ErrorCode on the DTO they passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;

namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// Resource service class
    /// </summary>
    public class ResourceService : BaseService
    {
        /// <summary>
        /// file name which will use to logging errors
        /// </summary>
        private const string _FILE_NAME = "ResourceService";

        /// <summary>
        /// Reports its outcome only through returnResult (ErrorCode and RecordCount).
        /// lastSyncedDate serves both as the server-side ModifiedSince filter and as the value
        /// passed on to SaveResourcesAsync.
        /// </summary>
        internal async Task SyncResourcesFromServerAsync(BaseDTO returnResult, HttpClient httpClient, DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            try
            {
                var response = new ServiceDTO();
                // ModifiedSince is sent in UTC with milliseconds and a trailing Z, whatever offset
                // lastSyncedDate carries. Only this single request is issued, asking for a page
                // size of 500.
                await new HttpService().GetAsync(response, new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    CancellationToken = cancellationToken,
                    AuthType = AuthorizationType.Basic,
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("GetResourcesUrlKey"),
                    QueryParameters = new Dictionary<string, string>()
                    {
                        { "MobileApp", Preferences.Get("AppName", null) },
                        { "LanguageCode",  new UserPreferencesService().GetPreferencesByKey("UserPrefLanguage").Value  },
                        { "page[size]", "500"},
                        { "ModifiedSince", lastSyncedDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ")}
                    },
                });

                // Copies the HTTP outcome first so a failed request still reaches the caller; the
                // save or verification steps below may replace it.
                returnResult.ErrorCode = response.ErrorCode;

                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    // A null or empty result falls through to the configuration check rather than
                    // saving anything.
                    var jArrayData = CheckServiceResponseDataAsync(response.Response);
                    if (jArrayData != null && jArrayData.HasValues)
                    {
                        // Items without an "id" are dropped. A missing or blank "_deleted" means
                        // not deleted; otherwise it goes through Convert.ToBoolean, so "True"
                        // becomes true and a non-boolean string throws into the catch below. For
                        // example, {"id": 7, "_deleted": "True"} maps to ResourceId 7 with
                        // IsDeleted true.
                        var resources = new ResourceDTO
                        {
                            Resources = jArrayData.Where(dataItem => dataItem["id"] != null).Select(dataItem =>
                               new ResourceModel
                               {
                                   ResourceId = (long)dataItem["id"],
                                   Locale = (string)dataItem["Culture"],
                                   ResourceValue = (string)dataItem["ResourceValue"],
                                   ResourceGroup = (string)dataItem["ResourceGroup"],
                                   ResourceKey = (string)dataItem["ResourceKey"],
                                   IsDeleted = !string.IsNullOrWhiteSpace(Convert.ToString(dataItem["_deleted"])) && Convert.ToBoolean((string)dataItem["_deleted"]),
                               }).ToList(),
                        };

                        if (resources.Resources?.Count > 0)
                        {
                            await new ResourceDatabase().SaveResourcesAsync(resources, lastSyncedDate);
                            // The error code now comes from what the database layer set on the
                            // DTO. RecordCount includes entries marked as deleted.
                            returnResult.ErrorCode = resources.ErrorCode;
                            returnResult.RecordCount = resources.Resources.Count;
                            // Returning here skips the configuration check, which only runs when
                            // no records were saved.
                            return;
                        }
                    }
                }
                // Reached on an HTTP error, on empty data, or when every item lacked an id.
                await new ResourceService().VerifyResourcesConfigAsync(returnResult);
            }
            catch (Exception ex)
            {
                // Network, parsing and save failures all surface under this single insertion error
                // code.
                returnResult.ErrorCode = ErrorCodes.ErrorWhileInsertingRecords;
                LogErrors(_FILE_NAME + ".SyncResourcesFromServerAsync()", ex);
            }
        }

        /// <summary>
        /// Gets the resource by key asynchronous.
        /// </summary>
        /// <param name="resourceKey">Key of the resource.</param>
        /// <returns>ResourceModel.</returns>
        public async Task<ResourceModel> GetResourceByKeyAsync(string resourceKey)
        {
            // Starts from a non-null model so a thrown lookup still returns an object. A null
            // returned by the database itself is passed through unchanged.
            var resourceData = new ResourceModel();
            try
            {
                resourceData = await new ResourceDatabase().GetResourceValueAsync(resourceKey);
            }
            catch (Exception ex)
            {
                LogErrors(_FILE_NAME + ".GetResourceByKeyAsync()", ex);
            }
            return resourceData;
        }

        /// <summary>
        /// Gets the resource value by key asynchronous.
        /// </summary>
        /// <param name="resourceKey">Key of the resource.</param>
        /// <returns>string.</returns>
        public async Task<string> GetResourceValueByKeyAsync(string resourceKey)
        {
            try
            {
                var resource = await GetResourceByKeyAsync(resourceKey);
                // A missing record becomes an empty string, but a record whose ResourceValue is
                // null still returns null.
                return resource == null ? string.Empty : resource.ResourceValue;
            }
            catch (Exception ex)
            {
                LogErrors(_FILE_NAME + ".GetResourceValueByKeyAsync", ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the resources by groups asynchronous.
        /// </summary>
        /// <param name="resourceData">The resource data.</param>
        /// <param name="getCommonResources">if set to <c>true</c> [get common resources].</param>
        /// <param name="groupList">The group list.</param>
        /// <returns>Task.</returns>
        public async Task GetResourcesByGroupsAsync(ResourceDTO resourceData, bool getCommonResources = true, params string[] groupList)
        {
            try
            {
                // An explicit null groupList makes ToList throw, which lands in the catch and sets
                // ErrorWhileRetrievingRecords.
                await new ResourceDatabase().GetResourceAsync(resourceData, groupList.ToList(), getCommonResources);
            }
            catch (Exception ex)
            {
                resourceData.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors(_FILE_NAME + ".GetResourcesByGroupsAsync()", ex);
            }
        }

        /// <summary>
        /// Checks the resources based on language.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <returns>Task&lt;System.Int32&gt;.</returns>
        public async Task<int> CheckResourcesBasedOnLanguage(string language)
        {
            try
            {
                return await new ResourceDatabase().CheckResourceBasedOnLanguage(language);
            }
            catch (Exception ex)
            {
                LogErrors(_FILE_NAME + "CheckResourcesBasedOnLanguage()", ex);
                // Returns 0 on failure, so callers cannot tell it apart from a database result of
                // 0.
                return 0;
            }
        }

        /// <summary>
        /// Verifies the resources configuration asynchronous.
        /// </summary>
        /// <param name="configData">The configuration data.</param>
        public async Task VerifyResourcesConfigAsync(BaseDTO configData)
        {
            try
            {
                await new ResourceDatabase().VerifyResourcesConfigAsync(configData);
            }
            catch (Exception ex)
            {
                LogErrors(_FILE_NAME + ".VerifyResourcesConfigAsync()", ex);
                // The caller sees the failure only through this code on configData.
                configData.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
            }
        }
    }
}
