using System;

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
    /// <summary>
    /// Care network list and detail operations. Results and error codes are written into the passed
    /// DTOs instead of being returned.
    /// </summary>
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
                var careNetworkDto = new CareNetworksDTO();
                var dataStub = new DataStub();
                // The list is filled from DataStub, so httpClient, lastSyncedDate and the token
                // play no part here.
                dataStub.GetCareNetworksList(careNetworkDto);
                // An empty or null list saves nothing and leaves RecordCount unchanged.
                if (careNetworkDto.CareNetworksList?.Count > 0)
                {
                    await new CareNetworksDatabase().SaveCareNetworksAsync(careNetworkDto);
                    returnResult.RecordCount = careNetworkDto.CareNetworksList.Count;
                }
            }
            catch (Exception ex)
            {
                // The error is logged under the "SyncMedicationFromServerAsync" label.
                returnResult.ErrorCode = Utilities.Enums.ErrorCodes.ErrorWhileHttpGET;
                LogErrors($"{_FILE_NAME}.SyncMedicationFromServerAsync", ex);
            }
        }

        public async Task GetWebViewResultForCareNetwork(CareNetworkModel careNetworkModel)
        {
            DataStub dataStub = new DataStub();
            dataStub.GetCareNetworkUrl();
        }

        public async Task GetCareNetworksListAsync(CareNetworksDTO careNetworksListData, int recordCount)
        {
            try
            {
                // Resources and database records load concurrently, and both must finish before
                // the title keys below are read.
                await Task.WhenAll(GetPageResources(true, "CareNetworksGroup", "MenuGroup"),
                                  new CareNetworksDatabase().GetCareNetworksAsync(careNetworksListData, recordCount));

                // A recordCount of -1 selects the full-page title and empty text. Any other value
                // selects the menu-group wording.
                careNetworksListData.ListTitle = (recordCount == -1) ? GetResourceValueByKey("CareNetworksTitleKey") : GetResourceValueByKey("CareNetworksMenuGroup");
                if (careNetworksListData.CareNetworksList == null || careNetworksListData.CareNetworksList.Count < 1)
                {
                    careNetworksListData.ErrorDescription = (recordCount == -1) ? GetResourceValueByKey("ChatNoRecordsFoundKey") : GetResourceValueByKey("NoRecordsTextKey");
                }
                careNetworksListData.ErrorCode = Utilities.Enums.ErrorCodes.NoError;
            }
            catch (Exception ex)
            {
                careNetworksListData.ErrorCode = Utilities.Enums.ErrorCodes.ErrorWhileRetrievingRecords;
                careNetworksListData.ErrorDescription = GetErrorDescription(careNetworksListData.ErrorCode.ToString());
                LogErrors($"{_FILE_NAME}.GetCareNetworksListAsync()", ex);
            }
        }

        public async Task GetCareNetworkAsync(CareNetworksDTO careNetworksModel)
        {
            try
            {
                // Started before the database work so that it runs inside the same WhenAll.
                // Reading .Result further down therefore returns a completed value without
                // blocking.
                var cultureInfoTask = new LanguageService().GetCultureInfoAsync();
                // The database is disposed only after every query on it has finished inside the
                // await.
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
                    if(careNetworksModel.CareTeamList != null && careNetworksModel.CareTeamList.Any())
                    {
                        careNetworksModel.CareTeamList.ForEach(x =>
                        {
                            x.FullName = $"{x.FirstName} {x.LastName}";
                            // Each team member's subheader combines the designation with the
                            // network's MedicalRecordHeader.
                            x.SubHeader = $"{x.Designation}, {careNetworksModel.CareNetwork.MedicalRecordHeader}";
                        });
                    }
                    // RecordCount acts as a found flag: 1 when the network record exists, 0 when
                    // it does not.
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
                careNetworksModel.ErrorCode = Utilities.Enums.ErrorCodes.ErrorWhileInsertingRecords;
                LogErrors($"{_FILE_NAME}.GetCareNetworkAsync", ex);
            }
        }
        #endregion
    }
}
