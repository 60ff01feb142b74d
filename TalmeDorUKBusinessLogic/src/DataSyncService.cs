/*
 * Routes a sync request, by direction and by kind of data, to the service that pulls or pushes
 * that kind. It keeps one DataSyncInfoDatabase row per kind, which records when that kind last
 * synced in each direction. SyncDataAsync is the entry point: it chooses pull, push or both, and
 * the private helpers read the row, call the matching service and move the row's marks forward
 * only when the call ended with NoError and some records. Kinds with no case here go to a client
 * ISyncManager created from ClientIntializer.ClientSyncManager, when one is set.
 * InitializeDefaultsInDbAsync seeds the rows, default settings and user preferences, and
 * CalculateUtcDiffAsync stores the gap between server time and device time in Preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;

namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// Results pass through the caller's BaseDTO: each step writes ErrorCode (and the services
    /// RecordCount), and later steps read those to decide whether to go on, so one shared result
    /// object carries state through a whole sync.
    /// </summary>
    public class DataSyncService : BaseService
    {
        /// <summary>
        /// Used as the log prefix in InitializeDataSyncForDateTimeAsync; the other methods build
        /// the same prefix with nameof(DataSyncService).
        /// </summary>
        const string _FILE_NAME = nameof(DataSyncService);

        /// <summary>
        /// Never throws: any exception from either direction is logged and becomes
        /// ErrorWhileDataSynchroniztion on result. A syncMethod outside the three cases does
        /// nothing and leaves result as it was.
        /// </summary>
        public async Task SyncDataAsync(BaseDTO result, Enums.ServiceSyncGroups syncMethod, Enums.DataSyncFor syncFor, HttpClient httpClient, CancellationToken cancellationToken)
        {
            try
            {
                switch (syncMethod)
                {
                    case Enums.ServiceSyncGroups.SyncFromServerGroup:
                        await SyncDataFromServerAsync(result, syncFor, httpClient, cancellationToken);
                        break;
                    // Both pushes first and pulls only after a good push: a pull replaces the
                    // stored rows, so it must not run over local changes that were not sent.
                    case Enums.ServiceSyncGroups.Both:
                        await SyncDataToServerAsync(result, syncFor, httpClient, cancellationToken);
                        if (result.ErrorCode == Enums.ErrorCodes.NoError)
                        {
                            await SyncDataFromServerAsync(result, syncFor, httpClient, cancellationToken);
                        }
                        break;
                    case Enums.ServiceSyncGroups.SyncToServerGroup:
                        await SyncDataToServerAsync(result, syncFor, httpClient, cancellationToken);
                        break;
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = Enums.ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors($"{nameof(DataSyncService)}.{nameof(SyncDataAsync)}()", ex);
            }
        }

        /// <summary>
        /// Needs a stored sync row for syncFor; without one it sets DataSynchronisationMissing and
        /// calls no service. Each service gets the row's SyncFromServerDateTime as the point to
        /// fetch changes after, and the ErrorCode and RecordCount it leaves on result decide below
        /// whether that point moves.
        /// </summary>
        async Task SyncDataFromServerAsync(BaseDTO result, Utilities.Enums.DataSyncFor syncFor, HttpClient httpClient, CancellationToken cancellationToken)
        {
            var syncData = await new DataSyncInfoDatabase().GetDataSyncFor(syncFor);
            if (syncData != null)
            {

                //To sync data from server to local database, Datetime parameter should UTC date time.
                DateTimeOffset serverDateTimeUTC = GenericMethods.GetUTCDateTime();

                switch (syncFor)
                {
                    case Enums.DataSyncFor.Setting:
                        // Most services also get httpClient; the two profile pulls below get
                        // syncFor or only the date instead.
                        await new SettingsService().SyncSettingsFromServiceAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.LocalizationResource:
                        await new ResourceService().SyncResourcesFromServerAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.Patient:
                        // Patient and Provider both pass syncFor on to
                        // SyncProfilesFromServerAsync.
                        await new UserService().SyncProfilesFromServerAsync(result, syncFor, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.Provider:
                        await new UserService().SyncProfilesFromServerAsync(result, syncFor, syncData.SyncFromServerDateTime, cancellationToken);

                        //Sync professionals, if patient has added new professionals.
                        await new UserService().SyncProfessionalsProfilesFromServerAsync(result, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.Tasks:
                        await new TasksService().SyncTasksFromServerAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.Chat:
                        await new ChatService().SyncChatsFromServerAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        // A chat pull is followed by a full pull of ChatConversation, with its own
                        // sync row and its own mark update. It writes into the same result, so the
                        // checks below for Chat see whatever the conversation pull left in
                        // ErrorCode and RecordCount.
                        await SyncDataFromServerAsync(result, Enums.DataSyncFor.ChatConversation, httpClient, cancellationToken);
                        break;
                    case Enums.DataSyncFor.ChatConversation:
                        await new ChatService().SyncChatConversationAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.DynamicPage:
                        await new DynamicPageService().SyncDynamicPageXMLFromServiceAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.Languages:
                        await new LanguageService().SyncLanguagesFromServerAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.MenuItems:
                        await new MenuService().SyncMenuDataFromServiceAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        // Menu and hidden-menu pulls share result, so the checks below see what
                        // the hidden-menu call left there.
                        await new HiddenMenuService().SyncHiddenMenuDataFromServiceAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.NotificationEducationContent:
                    // Both education kinds use one service, which receives syncFor as well.
                    case Enums.DataSyncFor.DefaultEducationContents:
                        await new EducationService().SyncEducationContentsFromServerAsync(result, httpClient, syncFor, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.Appointments:
                        await new AppointmentsService().SyncAppointmentsFromServerAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.CareNetworks:
                        await new CareNetworksService().SyncCareNetworksFromServerAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.PatientsConsentData:
                        await new PatientConsentService().PatientConsentDataSyncFromServer(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.TextTranslations:
                        await new TextTranslationService().SyncTextTranslationsFromServerAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.Diary:
                        await new DiaryService().SyncDiaryFromServerAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    case Enums.DataSyncFor.Files:
                        await new FileService().SyncFilesFromServerAsync(result, httpClient, syncData.SyncFromServerDateTime, cancellationToken);
                        break;
                    default:
                        // Other kinds go to the client ISyncManager, created anew for each call
                        // from the stored type. If none is set, the kind is skipped, result is
                        // left as it was and the mark moves only if result already held NoError
                        // and records. Only the client also receives serverDateTimeUTC.
                        if (ClientIntializer.ClientSyncManager != null)
                        {
                            await(Activator.CreateInstance(ClientIntializer.ClientSyncManager) as ISyncManager).SyncDataFromServerAsync(result, syncFor, syncData.SyncFromServerDateTime, serverDateTimeUTC, httpClient, cancellationToken);
                        }
                        break;
                }

                // LastModifiedOn reports the mark this pull started from, not the new one.
                result.LastModifiedOn = syncData.SyncFromServerDateTime;

                // The mark moves only when the pull succeeded and brought at least one record.
                // Example: with the mark at T1 and the pull started at T2, three records move the
                // mark to T2, while zero records leave it at T1, so the next pull asks again from
                // T1.
                if (result.ErrorCode == Enums.ErrorCodes.NoError && result.RecordCount > 0)
                {
                    await UpdateDateSyncedFromServerAsync(result, syncFor, serverDateTimeUTC);
                }
            }
            else
            {
                result.ErrorCode = Enums.ErrorCodes.DataSynchronisationMissing;
            }
        }

        /// <summary>
        /// GetDataSyncFor, given the current time and the wait in minutes, returns the row together
        /// with an ErrorCode, and the push runs only when that code is NoError. The row is written
        /// back at the end in every case.
        /// </summary>
        static async Task SyncDataToServerAsync(BaseDTO result, Utilities.Enums.DataSyncFor syncFor, HttpClient httpClient, CancellationToken cancellationToken)
        {
            DateTimeOffset serverDateTimeUTC = GenericMethods.GetUTCDateTime();

            string waitTimeInMinutes = await new SettingsService().GetSettingsValueByKeyAsync("SyncToServerWaitTimeMinutesKey");
            // The wait time comes from a setting and defaults to 5 minutes when it is blank. A
            // value that is not a number throws here, and SyncDataAsync catches it as
            // ErrorWhileDataSynchroniztion.
            var syncRecord = await new DataSyncInfoDatabase().GetDataSyncFor(syncFor, serverDateTimeUTC, string.IsNullOrWhiteSpace(waitTimeInMinutes) ? 5 : Convert.ToInt32(waitTimeInMinutes));
            // Copying the code into result also makes the Both case in SyncDataAsync skip its pull
            // when this lookup reports an error.
            result.ErrorCode = syncRecord.ErrorCode;

            if (syncRecord.ErrorCode == Enums.ErrorCodes.NoError)
            {
                switch (syncFor)
                {
                    case Enums.DataSyncFor.Patient:
                        await new UserService().SyncUserProfileToServerAsync(result, httpClient, cancellationToken);
                        break;
                    case Enums.DataSyncFor.Chat:
                        await new ChatService().SyncChatsToServerAsync(result, httpClient, cancellationToken);
                        break;
                    case Enums.DataSyncFor.ChatConversation:
                        await new ChatService().SyncChatConversationsToServerAsync(result, httpClient, cancellationToken);
                        break;
                    case Enums.DataSyncFor.Tasks:
                        // Tasks is the one push service that also receives syncFor.
                        await new TasksService().SyncTasksToServerAsync(syncFor, result, httpClient, cancellationToken);
                        break;
                    case Enums.DataSyncFor.PatientsConsentData:
                        await new PatientConsentService().SyncConsentsToServerAsync(result, httpClient, cancellationToken);
                        break;
                    case Enums.DataSyncFor.Diary:
                        await new DiaryService().SyncDiariesToServerAsync(result, httpClient, cancellationToken);
                        break;
                    case Enums.DataSyncFor.PushNotification:
                        // This push kind calls UnregisterFromPushNotificationAsync instead of
                        // sending records, and is still marked Done only if RecordCount ends above
                        // zero.
                        await new PushNotificationService().UnregisterFromPushNotificationAsync(result, httpClient, cancellationToken);
                        break;
                    default:
                        // Push kinds without a case here go to the client ISyncManager, if set;
                        // otherwise nothing is sent and the check below marks the row Failed
                        // unless result already held records.
                        if (ClientIntializer.ClientSyncManager != null)
                        {
                            await(Activator.CreateInstance(ClientIntializer.ClientSyncManager) as ISyncManager).SyncDataToServerAsync(result, syncFor, httpClient, cancellationToken);
                        }
                        break;
                }

                // Done and the new push time are set only when records were sent without error. A
                // push that sends zero records is marked Failed, and SyncToServerDateTime keeps
                // its old value.
                if (result.ErrorCode == Enums.ErrorCodes.NoError && result.RecordCount > 0)
                {
                    syncRecord.SyncToStatus = Enums.SyncStatus.Done;
                    syncRecord.SyncToServerDateTime = serverDateTimeUTC;
                }
                else
                {
                    syncRecord.SyncToStatus = Enums.SyncStatus.Failed;
                }
            }

            // Also runs when the lookup returned an error, so the row is then saved as the lookup
            // gave it, with no status change.
            await new DataSyncInfoDatabase().UpdateDateSyncedToServerAsync(syncRecord);
        }

        /// <summary>
        /// This method call on first instance of application initialization to create sync row in SQLite local database
        /// </summary>
        /// <returns></returns>
        public async Task<BaseDTO> InitializeDefaultsInDbAsync()
        {
            BaseDTO returnResult = new BaseDTO();

            try
            {
                // The four seeders are started together and awaited as a group. The first two
                // split the DataSyncFor kinds into master rows and all other rows; the first three
                // catch their own exceptions and report them through ErrorCode.
                var keys = await Task.WhenAll(InitializeDataSyncForDateTimeAsync(true),
                                              InitializeDataSyncForDateTimeAsync(false),
                                              InitializeSettingsDataBase(),
                                              InitialiseUserPreferenceDBAsync());

                // If any seeder reports an error, the whole result becomes Error, but
                // which seeder failed is not passed on.
                returnResult.ErrorCode = keys.FirstOrDefault(x => x.ErrorCode != Enums.ErrorCodes.NoError) != null ? Enums.ErrorCodes.Error : Enums.ErrorCodes.NoError;
            }
            catch (Exception ex)
            {
                LogErrors($"{nameof(DataSyncService)}.{nameof(InitializeDefaultsInDbAsync)}()", ex);
                returnResult.ErrorCode = Enums.ErrorCodes.Error;
            }

            return returnResult;
        }

        /// <summary>
        /// Builds one DataSyncModel per kind, either for the master list or for every other
        /// DataSyncFor name, and saves all of them in one call. Errors are logged and returned as
        /// Error on the DataSyncDTO, not thrown.
        /// </summary>
        public async Task<BaseDTO> InitializeDataSyncForDateTimeAsync(bool isMasterInitialization)
        {
            DataSyncDTO result = new DataSyncDTO();

            try
            {
                DateTimeOffset utcDateTime = GenericMethods.GetUTCDateTime();
                var defaultDateTime = GenericMethods.GetDefaultDateTime();
                var masterDataSyncForEnums = GetMasterDataSyncForEnums();

                if (isMasterInitialization)
                {
                    // Every row gets the same two timestamps, read once before the rows are built.
                    result.DataSyncForRecords = masterDataSyncForEnums.Select(syncFor => CreateDataSyncModel(utcDateTime, defaultDateTime, syncFor)).ToList();
                }
                else
                {
                    // Works from the enum names and turns each back into a value with ToEnum, so a
                    // kind is left out here when it is in the master list, including any kind the
                    // client registered.
                    result.DataSyncForRecords = Enum.GetNames(typeof(Enums.DataSyncFor))
                                                    .Where(syncForString => !masterDataSyncForEnums.Contains(syncForString.ToEnum<Enums.DataSyncFor>(true)))
                                                    .Select(syncForString => CreateDataSyncModel(utcDateTime, defaultDateTime, syncForString.ToEnum<Enums.DataSyncFor>(true)))
                                                    .ToList();
                }

                // Save data sync records in to database.
                using (var dataSyncForDB = new DataSyncInfoDatabase())
                {
                    // The database object is disposed as soon as the save finishes.
                    await dataSyncForDB.SaveDataSyncInfoAsync(result);
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = Enums.ErrorCodes.Error;
                LogErrors($"{_FILE_NAME}.{nameof(InitializeDataSyncForDateTimeAsync)}({isMasterInitialization})", ex);
            }

            return result;
        }

        /// <summary>
        /// Gets the master data sync for enums.
        /// </summary>
        /// <returns>The master data sync for enums.</returns>
        List<Enums.DataSyncFor> GetMasterDataSyncForEnums()
        {
            // Fixed master kinds; the client may add more below. Each call builds a new list, so
            // additions from earlier calls never pile up.
            List<Enums.DataSyncFor> masterDataSyncForEnums = new List<Enums.DataSyncFor>
            {
                Enums.DataSyncFor.Setting,
                Enums.DataSyncFor.Languages,
                Enums.DataSyncFor.LocalizationResource,
                Enums.DataSyncFor.MenuItems,
                Enums.DataSyncFor.TextTranslations,
                Enums.DataSyncFor.TokenMaster,
                Enums.DataSyncFor.Organisations,
                Enums.DataSyncFor.Leaflets
            };

            if (ClientIntializer.ClientSyncManager != null)
            {
                // A null or empty list from the client adds nothing, and the ?. keeps a null list
                // from throwing.
                var result = (Activator.CreateInstance(ClientIntializer.ClientSyncManager) as ISyncManager).RegisterMasterDataSyncForEnums();
                if (result.Result?.Count > 0)
                {
                    masterDataSyncForEnums.AddRange(result.Result);
                }
            }

            return masterDataSyncForEnums;
        }

        /// <summary>
        /// Creates the data sync model.
        /// </summary>
        /// <returns>The data sync model.</returns>
        /// <param name="utcDateTime">UTC date time.</param>
        /// <param name="convertedDatetime">Converted datetime.</param>
        /// <param name="syncFor">Sync for.</param>
        static DataSyncModel CreateDataSyncModel(DateTimeOffset utcDateTime, DateTimeOffset convertedDatetime, Enums.DataSyncFor syncFor)
        {
            // A new record pulls from the default date, so its first pull fetches everything. It
            // starts with the status Pending.
            return new DataSyncModel
            {
                SyncFor = syncFor,
                SyncFromServerDateTime = convertedDatetime,
                SyncToServerDateTime = utcDateTime,
                SyncToStatus = Enums.SyncStatus.Pending,
                SyncToStartedDateTime = convertedDatetime
            };
        }

        /// <summary>
        /// Creates the default settings records.
        /// </summary>
        /// <returns>The settings result.</returns>
        async Task<BaseDTO> InitializeSettingsDataBase()
        {
            // Three default settings, each with a new id from GetNewContentId: two values copied
            // from Preferences, each with a fixed fallback, and HttpRequestTimeoutMinsKey set to
            // "1".
            SettingsDTO settingsResult = new SettingsDTO
            {
                Settings = new List<SettingsModel>
                {
                    new SettingsModel { SettingId = GenericMethods.GetNewContentId(Enums.ContentType.NoType), SettingsKey = "AppClientIDKeyprod", SettingsValue = Preferences.Get(PreferencesAndSecureStorageConstants.PR_TEMP_CLIENT_ID, "<APP_CLIENT_ID>"), GroupName = "CommonGroup" },
                    new SettingsModel { SettingId = GenericMethods.GetNewContentId(Enums.ContentType.NoType), SettingsKey = "AppClientSecretKeyprod", SettingsValue = Preferences.Get(PreferencesAndSecureStorageConstants.PR_TEMP_CLIENT_SECRET, "<APP_CLIENT_SECRET>"), GroupName = "CommonGroup" },
                    new SettingsModel { SettingId = GenericMethods.GetNewContentId(Enums.ContentType.NoType), SettingsKey = "HttpRequestTimeoutMinsKey", SettingsValue = "1", GroupName = "CommonGroup" },
                }
            };

            try
            {
                // Saved with GetDefaultDateTime(), the same value new sync rows use as their pull
                // start.
                await new SettingsDatabase().SaveAppSettingsAsync(settingsResult, GenericMethods.GetDefaultDateTime());
            }
            catch (Exception ex)
            {
                settingsResult.ErrorCode = Enums.ErrorCodes.Error;
                LogErrors($"{nameof(DataSyncService)}.{nameof(InitializeSettingsDataBase)}()", ex);
            }
            return settingsResult;
        }

        async Task<BaseDTO> InitialiseUserPreferenceDBAsync()
        {
            // The preferences are saved synchronously on a worker thread. An exception thrown here
            // reaches InitializeDefaultsInDbAsync's catch and gives Error.
            UserPreferencesDTO result = await Task.Run(() =>
            {
                // Four defaults: SelectedEnvironment set to "prod" and three other keys set to
                // "0".
                UserPreferencesDTO userPreferencesResult = new UserPreferencesDTO
                {
                    Preferences = new List<UserPreferencesModel>
                    {
                        new UserPreferencesModel { Key = "SelectedEnvironment", Value = "prod" },
                        new UserPreferencesModel { Key = "UserMedicationSequenceNumber", Value = "0"},
                        new UserPreferencesModel { Key = "StepsEnabledStatus", Value = "0"},
                        new UserPreferencesModel { Key = "HeartRateEnabledStatus", Value = "0"},
                    }
                };

                new UserPreferencesService().SaveUserPreferences(userPreferencesResult);

                return userPreferencesResult;
            });
            return result;
        }
        
        /// <summary>
        /// This method call after each time success sync data from server.
        /// </summary>
        /// <returns>The date synced from server async.</returns>
        /// <param name="result">Result.</param>
        /// <param name="syncFor">Sync for.</param>
        /// <param name="updatedDate">Updated date.</param>
        public async Task UpdateDateSyncedFromServerAsync(BaseDTO result, Utilities.Enums.DataSyncFor syncFor, DateTimeOffset updatedDate)
        {
            // Called from SyncDataFromServerAsync only after a pull with no error and at least one
            // record; the database object is disposed once the update finishes.
            using (DataSyncInfoDatabase dataSyncDb = new DataSyncInfoDatabase())
            {
                await dataSyncDb.UpdateDateSyncedFromServerAsync(result, syncFor, updatedDate);
            }
        }

        /// <summary>
        /// The initial records inserded before checking internet connection, it helps to inserted in database. 
        /// But need to change after authenticatione success because UTC is using in data sync.
        /// </summary>
        /// <returns>The UTC diff.</returns>
        public async Task CalculateUtcDiffAsync(HttpClient httpClient)
        {
            // Without internet, or when the server call fails, any offset stored earlier is kept;
            // the check at the end only makes sure some value exists.
            if (CheckInternet())
            {
                BaseDTO response = new BaseDTO();

                // ConfigureAwait(false) lets the rest of this method continue on any thread, not
                // the one that called it.
                await new UTCDateTimeService().SyncUTCDateTimeFromServerAsync(response, httpClient).ConfigureAwait(false);

                // The stored value is server time minus device UTC time in whole seconds: a server
                // 90.4 seconds ahead gives 90, one 30 seconds behind gives -30.
                if (response.ErrorCode == Enums.ErrorCodes.NoError)
                {
                    //Saved Seconds difference.
                    Preferences.Set("UtcToLocalTimeDiff", Convert.ToInt32((response.CreatedOn.Value.DateTime - DateTimeOffset.UtcNow.DateTime).TotalSeconds));
                }
            }

            //Make sure data syncing record is created.
            if (!Preferences.ContainsKey("UtcToLocalTimeDiff"))
            {
                // Zero treats the server and device clocks as equal until a later successful call
                // stores a real offset.
                Preferences.Set("UtcToLocalTimeDiff", 0);
            }
        }
    }
}
