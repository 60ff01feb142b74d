using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// DataSync Info Database
    /// </summary>
    public class DataSyncInfoDatabase : BaseDatabase
    {
        #region Cleanup Sync Info Data 
        /// <summary>
        /// Cleans all user data while logout
        /// </summary>
        /// <param name="baseDTO">baseDTO</param>
        public async Task CleanUserDataAsync(BaseDTO baseDTO)
        {
            var sqlConnection = DataBaseConnection.SqlConnection;
            // All deletes are started together on one shared connection and awaited as a group, so
            // there is no fixed order between tables and no transaction around them; a failure in
            // one delete does not roll back the others.
            var cleanUpTasks = new List<Task>
            {
                sqlConnection.DeleteAllAsync<AppointmentModel>(),
                sqlConnection.DeleteAllAsync<InformedConsentModel>(),
                sqlConnection.DeleteAllAsync<ChatConversationModel>(),
                sqlConnection.DeleteAllAsync<DiaryModel>(),
                sqlConnection.DeleteAllAsync<DynamicPageModel>(),
                sqlConnection.DeleteAllAsync<EducationContentModel>(),
                sqlConnection.DeleteAllAsync<TasksModel>(),
                sqlConnection.DeleteAllAsync<UserModel>(),
                sqlConnection.DeleteAllAsync<ChatModel>(),
                sqlConnection.DeleteAllAsync<CareNetworkModel>(),
                sqlConnection.DeleteAllAsync<CareTeamIndividualModel>(),
                sqlConnection.DeleteAllAsync<FileModel>(),
            };

            // Client-specific tables are cleared only when a database initializer type is
            // configured; that type is created fresh on every call and must have a public
            // parameterless constructor.
            if (ClientIntializer.DatabaseInitializer != null)
            {
                var clearUserTables = ((IDatabaseInitializer)Activator.CreateInstance(ClientIntializer.DatabaseInitializer)).ClearUserTables(sqlConnection);
                cleanUpTasks.Add(clearUserTables);
            }

            // If any delete faults, the awaited group throws and the success code below is never
            // set.
            await Task.WhenAll(cleanUpTasks);
            baseDTO.ErrorCode = TalmeDor.UK.Utilities.Enums.ErrorCodes.NoError;
        }
        /// <summary>
        /// Cleans master data
        /// </summary>
        /// <param name="baseDTO">baseDTO</param>
        public async Task CleanMasterDataAsync(BaseDTO baseDTO)
        {
            var sqlConnection = DataBaseConnection.SqlConnection;

            // Master data is reference data from the server; this list is kept separate from user
            // data so each set can be wiped independently.
            var cleanUpTasks = new List<Task>
            {
                sqlConnection.DeleteAllAsync<DashboardSettingModel>(),
                sqlConnection.DeleteAllAsync<LanguageModel>(),
                sqlConnection.DeleteAllAsync<MenuModel>(),
                sqlConnection.DeleteAllAsync<ResourceModel>(),
                sqlConnection.DeleteAllAsync<SettingsModel>(),
                sqlConnection.DeleteAllAsync<HiddenMenuModel>(),
            };
            if (ClientIntializer.DatabaseInitializer != null)
            {
                var clearUserTables = ((IDatabaseInitializer)Activator.CreateInstance(ClientIntializer.DatabaseInitializer)).ClearMasterTables(sqlConnection);
                cleanUpTasks.Add(clearUserTables);
            }

            await Task.WhenAll(cleanUpTasks);
            baseDTO.ErrorCode = TalmeDor.UK.Utilities.Enums.ErrorCodes.NoError;
        }
        #endregion

        #region Sync Info Update
        /// <summary>
        /// Update the Date and Time when data saved completely from Server
        /// </summary>
        /// <param name="result"> Base DTO Model</param>
        /// <param name="syncFor">Synchronize for parameter</param>
        /// <param name="updatedDate"> Date and Time</param>
        public async Task UpdateDateSyncedFromServerAsync(BaseDTO result, DataSyncFor syncFor, DateTimeOffset updatedDate)
        {
            var database = DataBaseConnection.SqlConnection;

            // One DataSyncModel row is kept per DataSyncFor value; this reads that row or makes a
            // new one for the first sync.
            var syncForModel = await database.Table<DataSyncModel>()
                                             .FirstOrDefaultAsync(x => x.SyncFor == syncFor);
            if (syncForModel == null)
            {
                syncForModel = new DataSyncModel
                {
                    SyncFor = syncFor,
                };
            }

            syncForModel.SyncFromServerDateTime = updatedDate;
            // InsertOrReplaceAsync returns the number of rows written, so anything other than 1 is
            // reported as ErrorWhileInsertingRecords.
            result.ErrorCode = await database.InsertOrReplaceAsync(syncForModel) == 1 ? Enums.ErrorCodes.NoError : Enums.ErrorCodes.ErrorWhileInsertingRecords;
        }

        /// <summary>
        ///  Update the Date and  Time when data saved completely to Server
        /// </summary>
        /// <param name="dataSyncModel">The data sync model.</param>
        public async Task UpdateDateSyncedToServerAsync(DataSyncModel dataSyncModel)
        {
            var database = DataBaseConnection.SqlConnection;
            // Looks up the stored row by the incoming SyncFor rather than using the caller's
            // model, so fields not set here keep their stored values.
            var syncForModel = await database.Table<DataSyncModel>()
                                                 .FirstOrDefaultAsync(x => x.SyncFor == dataSyncModel.SyncFor);

            // A new row takes the to-server time whatever the status, while an existing row only
            // moves its to-server time forward on Done, so a failed or partial upload does
            // not advance it.
            if (syncForModel == null)
            {
                syncForModel = new DataSyncModel
                {
                    SyncFor = dataSyncModel.SyncFor,
                    SyncToServerDateTime = dataSyncModel.SyncToServerDateTime,
                    LastModifiedOn = GenericMethods.GetUTCDateTime(),
                    CreatedOn = GenericMethods.GetUTCDateTime(),
                };
            }
            else if (dataSyncModel.SyncToStatus == SyncStatus.Done)
            {
                syncForModel.SyncToServerDateTime = dataSyncModel.SyncToServerDateTime;
            }

            // The status is copied in every case, including failures, so the next sync can see how
            // the last one ended.
            syncForModel.SyncToStatus = dataSyncModel.SyncToStatus;
            dataSyncModel.ErrorCode = await database.InsertOrReplaceAsync(syncForModel) == 1 ? Enums.ErrorCodes.NoError : Enums.ErrorCodes.ErrorWhileInsertingRecords;
        }

        /// <summary>
        ///  Gets the data sync information for.
        /// </summary>
        /// <returns></returns>
        public async Task<DataSyncModel> GetDataSyncFor(DataSyncFor dataSyncFor)
        {
            // Returns null when this sync type has never been recorded.
            return await DataBaseConnection.SqlConnection.Table<DataSyncModel>().FirstOrDefaultAsync(c => c.SyncFor == dataSyncFor);
        }

        /// <summary>
        /// Update sync status in progress and update datetime.
        /// </summary>
        /// <param name="dataSyncFor">The data sync for.</param>
        /// <returns></returns>
        public async Task<DataSyncModel> GetDataSyncFor(DataSyncFor dataSyncFor, DateTimeOffset currentSyncDateTime, int waitTime)
        {
            // The new instance is overwritten straight away by the query result, which may be
            // null.
            var dataSyncModel = new DataSyncModel();
            var sqlConnection = DataBaseConnection.SqlConnection;
            dataSyncModel = await sqlConnection.Table<DataSyncModel>().FirstOrDefaultAsync(c => c.SyncFor == dataSyncFor);

            // Acts as a lock: while another sync is in progress and started less than waitTime
            // minutes ago, the caller gets SyncInProgress and the row is left unchanged. For
            // example, with waitTime 5, a sync started 3 minutes before currentSyncDateTime
            // blocks, and one started 6 minutes before is taken over.
            if (dataSyncModel?.SyncToStatus == SyncStatus.InProgress)
            {
                var response = currentSyncDateTime - dataSyncModel.SyncToStartedDateTime;
                if (response.TotalMinutes < waitTime)
                {
                    dataSyncModel.ErrorCode = Enums.ErrorCodes.SyncInProgress;
                    return dataSyncModel;
                }
            }

            // With no row yet there is no sync in progress, so a new row is created and claimed
            // straight away.
            if (dataSyncModel == null)
            {
                dataSyncModel = new DataSyncModel
                {
                    SyncFor = dataSyncFor,
                    CreatedOn = GenericMethods.GetUTCDateTime(),
                };
            }

            // Marks the sync as started now; a later UpdateDateSyncedToServerAsync call moves the
            // status on.
            dataSyncModel.SyncToStatus = SyncStatus.InProgress;
            dataSyncModel.SyncToStartedDateTime = currentSyncDateTime;
            dataSyncModel.LastModifiedOn = GenericMethods.GetUTCDateTime();

            // A failed write here gives ErrorWhileUpdatingRecords rather than ErrorWhileInsertingRecords, so callers can tell a
            // failed claim apart from a failed time update.
            dataSyncModel.ErrorCode = await sqlConnection.InsertOrReplaceAsync(dataSyncModel) == 1 ? Enums.ErrorCodes.NoError : Enums.ErrorCodes.ErrorWhileUpdatingRecords;
            return dataSyncModel;
        }

        /// <summary>
        /// Save the data.
        /// </summary>
        /// <param name="dataSyncDTO">The data sync DTO.</param>
        public async Task SaveDataSyncInfoAsync(DataSyncDTO dataSyncDTO)
        {
            // Every record is upserted in one transaction, so either all sync rows change or none
            // do.
            await DataBaseConnection.SqlConnection.RunInTransactionAsync(transaction =>
             {
                 foreach (var dataSyncForRecord in dataSyncDTO.DataSyncForRecords)
                 {
                     var dataSyncModel = transaction.Table<DataSyncModel>().FirstOrDefault(d => d.SyncFor == dataSyncForRecord.SyncFor);
                     if (dataSyncModel == null)
                     {
                         dataSyncModel = new DataSyncModel
                         {
                             SyncFor = dataSyncForRecord.SyncFor,
                             CreatedOn = GenericMethods.GetUTCDateTime(),
                         };

                     }
                     // All four sync fields are overwritten from the incoming record, including
                     // nulls or defaults, unlike the single-field update methods.
                     dataSyncModel.SyncFromServerDateTime = dataSyncForRecord.SyncFromServerDateTime;
                     dataSyncModel.SyncToServerDateTime = dataSyncForRecord.SyncToServerDateTime;
                     dataSyncModel.SyncToStatus = dataSyncForRecord.SyncToStatus;
                     dataSyncModel.SyncToStartedDateTime = dataSyncForRecord.SyncToStartedDateTime;
                     dataSyncModel.LastModifiedOn = GenericMethods.GetUTCDateTime();
                     transaction.InsertOrReplace(dataSyncModel);
                 }
             });
            // The success code is set only after the transaction finishes; an exception leaves it
            // unset.
            dataSyncDTO.ErrorCode = Enums.ErrorCodes.NoError;
        }

        #endregion
    }
}
