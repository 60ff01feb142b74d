/*
 * Brings care networks and their team members from the server into the local database, and reads
 * them back for list and detail screens. The sync sends a GET filtered by last sync time, unwraps
 * the "data" payload, and maps each item with an id into a network while collecting its team
 * members into one shared DTO list before saving both. The read methods run resource and settings
 * loading alongside the database queries with Task.WhenAll and only afterwards read titles and
 * formats, because lookups depend on the loaded resources. Failures are caught, logged through
 * LogErrors and reported through ErrorCode rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;




namespace TalmeDor.UK.BusinessLogic
{
    public class CareNetworksService : BaseService
    {
        #region constants

        private const string _FILE_NAME = "CareNetworksService";

        #endregion

        #region  Public Methods 
        internal async Task SyncCareNetworksFromServerAsync(BaseDTO returnResult, HttpClient httpClient, DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            try
            {
                var response = new ServiceDTO();
                // Only one page of at most 500 networks changed since the last sync is requested;
                // the date goes out in UTC with milliseconds and a trailing Z.
                await new HttpService().GetAsync(response, new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    CancellationToken = cancellationToken,
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("GetCareNetworkUrlKey"),
                    QueryParameters = new Dictionary<string, string>
                    {
                        { "ModifiedSince", lastSyncedDate.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") },
                        { "page[size]", "500" },
                    }
                });
                // The HTTP error code is copied before any parsing, so a successful call with no
                // data still reports NoError and leaves RecordCount unchanged.
                returnResult.ErrorCode = response.ErrorCode;

                if (response.ErrorCode == Utilities.Enums.ErrorCodes.NoError)
                {
                    var dataResponse = CheckServiceResponseDataAsync(response.Response);
                    if (dataResponse != null && dataResponse.HasValues)
                    {
                        var careNetworkDto = new CareNetworksDTO { CareTeamList = new List<CareTeamIndividualModel>() };
                        // Items with a blank or missing id are skipped. The mapping also fills
                        // CareTeamList as a side effect, and ToList forces it to run before the
                        // save, so networks and members are saved together.
                        careNetworkDto.CareNetworksList = dataResponse.Where(dataItem => !string.IsNullOrWhiteSpace((string)dataItem["id"]))
                                                                      .Select(dataItem => MapJTokenToCareNetwork(careNetworkDto, dataItem)).ToList();
                        // An empty list saves nothing and leaves RecordCount unchanged.
                        if (careNetworkDto.CareNetworksList.Count > 0)
                        {
                            await new CareNetworksDatabase().SaveCareNetworksAsync(careNetworkDto);
                            returnResult.RecordCount = careNetworkDto.CareNetworksList.Count;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including parsing or the database save, is reported as
                // ErrorWhileHttpGET.
                returnResult.ErrorCode = Utilities.Enums.ErrorCodes.ErrorWhileHttpGET;
                LogErrors($"{_FILE_NAME}.SyncCareNetworksFromServerAsync", ex);
            }
        }

        /// <summary>
        /// Fills the model's UrlHtmlContent with the HTML of the page at the address the
        /// CareNetworkViewerUrlKey setting names; on a failure it stays empty.
        /// </summary>
        public async Task GetWebViewResultForCareNetwork(CareNetworkModel careNetworkModel)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // A new HttpClient is made and disposed for this one request; the response
                    // body is stored as is.
                    careNetworkModel.UrlHtmlContent = await httpClient.GetStringAsync(await new SettingsService().GetSettingsValueByKeyAsync("CareNetworkViewerUrlKey"));
                }
            }
            catch (Exception ex)
            {
                LogErrors($"{_FILE_NAME}.GetWebViewResultForCareNetwork", ex);
            }
        }

        public async Task GetCareNetworksListAsync(CareNetworksDTO careNetworksListData, int recordCount)
        {
            try
            {
                // Resources and the database read run at the same time; resource lookups below are
                // valid only after both finish.
                await Task.WhenAll(GetPageResources(true, "CareNetworksGroup", "MenuGroup"),
                                  new CareNetworksDatabase().GetCareNetworksAsync(careNetworksListData, recordCount));

                // A recordCount of -1 picks the CareNetworksTitleKey title and no-records text;
                // any other value picks the menu-group text.
                careNetworksListData.ListTitle = (recordCount == -1) ? GetResourceValueByKey("CareNetworksTitleKey") : GetResourceValueByKey("CareNetworksMenuGroup");
                if (careNetworksListData.CareNetworksList == null || careNetworksListData.CareNetworksList.Count < 1)
                {
                    careNetworksListData.ErrorDescription = (recordCount == -1) ? GetResourceValueByKey("ChatNoRecordsFoundKey") : GetResourceValueByKey("NoRecordsTextKey");
                }
                // An empty list is still NoError; the empty state reaches the screen only through
                // ErrorDescription.
                careNetworksListData.ErrorCode = Utilities.Enums.ErrorCodes.NoError;
            }
            catch (Exception ex)
            {
                careNetworksListData.ErrorCode = Utilities.Enums.ErrorCodes.ErrorWhileRetrievingRecords;
                // The error code's name is used as the resource key, with the fixed fallback text
                // when no such resource exists.
                careNetworksListData.ErrorDescription = GetErrorDescription(careNetworksListData.ErrorCode.ToString());
                LogErrors($"{_FILE_NAME}.GetCareNetworksListAsync()", ex);
            }
        }

        public async Task GetCareNetworkAsync(CareNetworksDTO careNetworksModel)
        {
            try
            {
                // Started before the database work so it runs alongside it; after WhenAll its
                // Result is already complete and does not block.
                var cultureInfoTask = new LanguageService().GetCultureInfoAsync();
                // The database is disposed only after both queries it serves have completed.
                using (var careNetworksDb = new CareNetworksDatabase())
                {
                    await Task.WhenAll(GetPageResources(true, "CareNetworksGroup", "MenuGroup"),
                                       GetPageSettings("CommonGroup"),
                                       cultureInfoTask,
                                       careNetworksDb.GetCareRecordByIdAsync(careNetworksModel),
                                       careNetworksDb.GetCareTeamRecordAsync(careNetworksModel));
                }
                if (careNetworksModel.CareNetwork != null)
                {
                    // LastModifiedOn.Value throws when the date is null. The catch then reports
                    // ErrorWhileInsertingRecords.
                    careNetworksModel.CareNetwork.FormattedDate = GenericMethods.ConvertToLocalDateTimeString(careNetworksModel.CareNetwork.LastModifiedOn.Value, GetDateFormat("MedicationDateFormatKey"), cultureInfoTask.Result);
                    // Each member's SubHeader joins designation and network header, e.g. "Nurse"
                    // and "Cardiology" give "Nurse, Cardiology".
                    if(careNetworksModel.CareTeamList != null && careNetworksModel.CareTeamList.Any())
                    {
                        careNetworksModel.CareTeamList.ForEach(x =>
                        {
                            x.FullName = $"{x.FirstName} {x.LastName}";
                            x.SubHeader = $"{x.Designation}, {careNetworksModel.CareNetwork.MedicalRecordHeader}";
                        });
                    }
                    // RecordCount is 1 when the network was found and 0 otherwise; ErrorCode is
                    // NoError in both cases.
                    careNetworksModel.RecordCount = 1;
                }
                else
                {
                    careNetworksModel.RecordCount = 0;
                }
                careNetworksModel.ErrorCode = Utilities.Enums.ErrorCodes.NoError;
            }
            catch (Exception ex)
            {
                // Every failure of this read, from loading or formatting, is reported with this
                // single code.
                careNetworksModel.ErrorCode = Utilities.Enums.ErrorCodes.ErrorWhileInsertingRecords;
                LogErrors($"{_FILE_NAME}.GetCareNetworkAsync", ex);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Maps a network of the server's answer; its team members come inside it and are added
        /// to the DTO's team list, each carrying the network's id.
        /// </summary>
        private CareNetworkModel MapJTokenToCareNetwork(CareNetworksDTO careNetworkDto, JToken dataItem)
        {
            var careNetwork = new CareNetworkModel
            {
                MedicalRecordId = (int)dataItem["id"],
                MedicalRecordHeader = (string)dataItem["MedicalRecordHeader"],
                MedicalRecordSubHeader = (string)dataItem["MedicalRecordSubHeader"]
            };
            careNetworkDto.CareTeamList.AddRange(dataItem["CareTeam"].Select(member => new CareTeamIndividualModel
            {
                CareTeamMemberId = (int)member["id"],
                FirstName = (string)member["FirstName"],
                LastName = (string)member["LastName"],
                Designation = (string)member["Designation"],
                CareNetworkId = careNetwork.MedicalRecordId
            }));
            return careNetwork;
        }

        #endregion
    }
}
