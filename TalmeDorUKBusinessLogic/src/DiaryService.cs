/*
 * Moves diary entries between a local database and a remote server, and prepares them for the
 * diary screens. The download path fetches items changed since a given time, maps each JSON item
 * to a DiaryModel and saves the batch. The upload path loads the entries waiting to be sent and
 * runs three concurrent passes: POST for new entries, PATCH for changed ones and DELETE for
 * deleted ones. Each pass writes error codes and sync flags onto the entries and stores them back.
 * The list page loads resources, settings, culture and entries together, then formats dates, picks
 * mood icons and builds two groupings. Failures are not thrown; each catch logs the error and sets
 * an ErrorCode on the object that was passed in.
 */
#region NameSpaces

using Newtonsoft.Json.Linq;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

#endregion NameSpaces

namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// Diaries Business Logic
    /// </summary>
    public class DiaryService : BaseService
    {
        #region Fields

        /// <summary>
        /// Prefix for every LogErrors message from this class, followed by the method name.
        /// </summary>
        private const string _FILE_NAME = nameof(DiaryService);

        #endregion Fields

        #region Public Methods

        /// <summary>
        /// Sync all DiaryEntities with the remote server
        /// </summary>
        internal async Task SyncDiaryFromServerAsync(BaseDTO returnResult, HttpClient httpClient, DateTimeOffset lastSyncDateTime, CancellationToken cancellationToken)
        {
            try
            {
                // HttpService writes its error code and raw body into this object instead of
                // returning them, so it must be created before the call.
                var response = new ServiceDTO();
                HttpService httpService = new HttpService();
                // ModifiedSince is converted to UTC before formatting, so the offset of
                // lastSyncDateTime does not change the instant sent. Each request asks for up to
                // 500 items per page.
                await httpService.GetAsync<List<KeyValuePair<string, string>>>(response,
                                                                    new HttpRequestModel<List<KeyValuePair<string, string>>>()
                                                                    {
                                                                        CancellationToken = cancellationToken,
                                                                        URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync(SettingsConstants.S_GET_DAIRY_DATA_URL_KEY),
                                                                        QueryParameters = new Dictionary<string, string>()
                                                                        {
                                                                            {"ModifiedSince", lastSyncDateTime.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")},
                                                                            {"page[size]", "500"}
                                                                        }
                                                                    });

                // The HTTP error code is copied first, so a failed request is reported as it is
                // and nothing is saved.
                returnResult.ErrorCode = response.ErrorCode;

                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    // CheckServiceResponseDataAsync returns the data items directly. A null or
                    // empty result leaves returnResult with the HTTP code and does not touch
                    // RecordCount.
                    var dataItems = CheckServiceResponseDataAsync(response.Response);
                    if (dataItems != null && dataItems.HasValues)
                    {
                        var diaryData = new DiaryDTO() { Diaries = new List<DiaryModel>() };
                        foreach (var item in dataItems)
                        {
                            // The cast requires "_deleted" in every item. A missing or null flag
                            // throws, and the whole download then ends in
                            // ErrorWhileDataSynchroniztion.
                            if ((bool)item["_deleted"])
                            {
                                // A deleted item carries only its server id and the deleted flag.
                                // The database save decides what to do with it locally.
                                diaryData.Diaries.Add(new DiaryModel()
                                {
                                    ServerID = Convert.ToInt32(item["id"]),
                                    IsDeleted = true,
                                });
                            }
                            else
                            {
                                // Entries coming from the server are marked as synced. The date
                                // comes from DateTimeContact and the attachment name from the
                                // item's Photo link.
                                diaryData.Diaries.Add(new DiaryModel()
                                {
                                    ServerID = Convert.ToInt32(item["id"]),
                                    EntryNote = (string)item["DiaryContents"],
                                    EntryMood = ((string)item["HowDoYouFeel"]).ToEnum<DiaryMoods>(true),
                                    DateTime = (DateTimeOffset)item["DateTimeContact"],
                                    DiaryAttachmentName = GetAttachment(item),
                                    IsSynced = true
                                });
                            }
                        }

                        if (diaryData.Diaries?.Count > 0)
                        {
                            // The database result replaces the HTTP NoError code. RecordCount
                            // counts deleted and kept items together, for example 3 updates plus 2
                            // deletions give 5.
                            await new DiaryDatabase().SaveDiaryAsync(diaryData);
                            returnResult.ErrorCode = diaryData.ErrorCode;
                            returnResult.RecordCount = diaryData.Diaries.Count;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the request, parsing or saving replaces whatever code was set
                // earlier.
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors($"{_FILE_NAME}.SyncDiaryFromServerAsync", ex);
            }
        }

        /// <summary>
        /// Post all Diary data to the remote server
        /// </summary>
        internal async Task SyncDiariesToServerAsync(BaseDTO returnResult, HttpClient httpClient, CancellationToken cancellationToken)
        {
            try
            {
                var diaryData = new DiaryDTO();
                // Fills diaryData.Diaries with the entries waiting for upload. When there are
                // none, returnResult is left as the caller passed it.
                await new DiaryDatabase().GetDiaryForSyncToServerAsync(diaryData);

                if (diaryData.Diaries?.Count > 0)
                {
                    // The three calls run at the same time over disjoint subsets: new entries (not
                    // deleted, ServerID 0), changed entries (not deleted, ServerID above 0) and
                    // deleted entries. Each returns the same DiaryDTO instance, whose error state
                    // is whatever MapErrorResponse last wrote, so it cannot tell a failure.
                    await Task.WhenAll(PostDiariesToServerAsync(diaryData, httpClient, cancellationToken),
                                       PatchDiariesToServerAsync(diaryData, httpClient, cancellationToken),
                                       DeleteDiariesFromServerAsync(diaryData, httpClient, cancellationToken));

                    // Each entry keeps the error code of its own call, so the first failing entry
                    // is reported. On success the record count comes from diaryData, which
                    // MapErrorResponse fills.
                    var failedDiary = diaryData.Diaries.FirstOrDefault(diary => diary.ErrorCode != ErrorCodes.NoError);

                    if (failedDiary == null)
                    {
                        returnResult.ErrorCode = ErrorCodes.NoError;
                        returnResult.RecordCount = diaryData.RecordCount;
                    }
                    else
                    {
                        // Only the error code is reported on failure, and RecordCount keeps its
                        // earlier value.
                        returnResult.ErrorCode = failedDiary.ErrorCode;
                    }
                }
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors($"{_FILE_NAME}.SyncDiariesToServerAsync()", ex);
            }
        }

        /// <summary>
        /// Posts New Diaries to the Remote server
        /// </summary>
        private async Task<BaseDTO> PostDiariesToServerAsync(DiaryDTO diaryData, HttpClient httpClient, CancellationToken cancellationToken)
        {
            // ServerID 0 marks an entry the server has not yet given an id. For these, DiaryToJson
            // writes an empty ServerID and no id.
            var postData = diaryData.Diaries.Where(x => !x.IsDeleted && x.ServerID == 0).ToList();

            if (postData?.Count > 0)
            {
                foreach (var diary in postData)
                {
                    var contentToSend = DiaryToJson(diary);

                    if (!string.IsNullOrWhiteSpace(contentToSend))
                    {
                        var response = new ServiceDTO();

                        if (diary.ServerID == 0)
                        {
                            HttpService httpService = new HttpService();
                            await httpService.PostAsync<string>(response,
                                                                new HttpRequestModel<string>()
                                                                {
                                                                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync(SettingsConstants.S_GET_DAIRY_DATA_URL_KEY),
                                                                    ContentToSend = contentToSend,
                                                                    CancellationToken = cancellationToken
                                                                });
                        }

                        // This per-entry code is what SyncDiariesToServerAsync scans to find the
                        // first failure.
                        diary.ErrorCode = response.ErrorCode;
                        if (response.ErrorCode == ErrorCodes.NoError)
                        {
                            var dataItems = CheckServiceResponseDataAsync(response.Response);
                            if (dataItems != null && dataItems.HasValues)
                            {
                                // The id assigned by the server is stored on the entry, which
                                // moves it into the ServerID above 0 set that the patch pass
                                // selects.
                                string myString = (string)dataItems["ServerID"];
                                if (!string.IsNullOrWhiteSpace(myString))
                                {
                                    diary.ServerID = Convert.ToInt32(myString);
                                }

                                //Gets the attachment Name
                                diary.DiaryAttachmentName = Convert.ToString(dataItems["FileName"]);
                                // The photo operation is cleared after a successful upload, so the
                                // next JSON built for this entry carries an empty operation.
                                diary.PatientDiaryPhotoOperation = string.Empty;
                            }
                            // The entry counts as synced even when the response body has no data
                            // items.
                            diary.IsSynced = true;
                        }
                        else if (IsTokenError(response))
                        {
                            // A token error stops the loop. Entries not yet reached keep their
                            // earlier ErrorCode and IsSynced values but are still written back
                            // below. Any other error only skips to the next entry.
                            break;
                        }
                    }
                }
                // Every entry in this subset is written back, successful or not, so the stored
                // sync state matches the flags set above.
                await new DiaryDatabase().UpdateDiarySyncStatusAsync(postData);
                // Receives the size of the subset and the first failing entry, which is null when
                // all succeeded.
                MapErrorResponse(diaryData, postData.Count, postData.FirstOrDefault(c => c.ErrorCode != ErrorCodes.NoError));
            }
            return diaryData;
        }

        /// <summary>
        /// Patches Modified Diaries to the Remote server
        /// </summary>
        private async Task<BaseDTO> PatchDiariesToServerAsync(DiaryDTO diaryData, HttpClient httpClient, CancellationToken cancellationToken)
        {
            // Entries that already have a server id are sent as changes to their own resource URL.
            var patchData = diaryData.Diaries.Where(x => !x.IsDeleted && x.ServerID > 0).ToList();

            if (patchData?.Count > 0)
            {
                foreach (var diary in patchData)
                {
                    var contentToSend = DiaryToJson(diary);

                    if (!string.IsNullOrWhiteSpace(contentToSend))
                    {
                        var response = new ServiceDTO();

                        HttpService httpService = new HttpService();
                        await httpService.PatchAsync<string>(response,
                                                             new HttpRequestModel<string>()
                                                             {
                                                                 URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync(SettingsConstants.S_GET_DAIRY_DATA_URL_KEY) + '/' + diary.ServerID.ToString(),
                                                                 ContentToSend = contentToSend,
                                                                 CancellationToken = cancellationToken
                                                             });

                        diary.ErrorCode = response.ErrorCode;
                        if (response.ErrorCode == ErrorCodes.NoError)
                        {
                            var dataItems = CheckServiceResponseDataAsync(response.Response);
                            if (dataItems != null && dataItems.HasValues)
                            {
                                //Gets the attachment Name
                                diary.DiaryAttachmentName = Convert.ToString(dataItems["FileName"]);
                            }
                            // Unlike the post pass, the photo operation is cleared on every
                            // successful patch, whether or not the body has data.
                            diary.PatientDiaryPhotoOperation = string.Empty;
                            diary.IsSynced = true;
                        }
                        else if (IsTokenError(response))
                        {
                            break;
                        }
                    }
                }
                await new DiaryDatabase().UpdateDiarySyncStatusAsync(patchData);
                MapErrorResponse(diaryData, patchData.Count, patchData.FirstOrDefault(c => c.ErrorCode != ErrorCodes.NoError));
            }
            return diaryData;
        }

        /// <summary>
        /// Deletes the deleted Diaries from the Remote server
        /// </summary>
        private async Task<BaseDTO> DeleteDiariesFromServerAsync(DiaryDTO diaryData, HttpClient httpClient, CancellationToken cancellationToken)
        {
            // Deleted entries are taken whatever their ServerID, and each is sent as its own
            // DELETE request.
            var deletedRecords = diaryData.Diaries.Where(x => x.IsDeleted).ToList();

            if (deletedRecords?.Count > 0)
            {
                // One response object is shared by all deletes. Its error code is read right after
                // each call, before the next request overwrites it.
                var response = new ServiceDTO();
                foreach (var diary in deletedRecords)
                {
                    HttpService httpService = new HttpService();
                    await httpService.DeleteAsync<string>(response,
                                                          new HttpRequestModel<string>()
                                                          {
                                                              URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync(SettingsConstants.S_GET_DAIRY_DATA_URL_KEY) + "/" + diary.ServerID.ToString(),
                                                              ContentToSend = string.Empty,
                                                              ContentType = HttpContentType.FormEncoded,
                                                              CancellationToken = cancellationToken
                                                          });

                    diary.ErrorCode = response.ErrorCode;
                    if (response.ErrorCode == ErrorCodes.NoError)
                    {
                        var result = CheckServiceResponseDataAsync(response.Response);
                        if (result != null && result.HasValues)
                        {
                            // When the server echoes a ServerID, it replaces the stored one before
                            // the sync status is written back.
                            string responseServerID = (string)result["ServerID"];
                            if (!string.IsNullOrWhiteSpace(responseServerID))
                            {
                                diary.ServerID = Convert.ToInt32(responseServerID);
                            }
                        }
                        diary.IsSynced = true;
                    }
                    else if (IsTokenError(response))
                    {
                        break;
                    }
                }
                await new DiaryDatabase().UpdateDiarySyncStatusAsync(deletedRecords);
                MapErrorResponse(diaryData, deletedRecords.Count, deletedRecords.FirstOrDefault(c => c.ErrorCode != ErrorCodes.NoError));
            }
            return diaryData;
        }

        /// <summary>
        /// Get Diary Attachment from data item
        /// </summary>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        private string GetAttachment(JToken dataItem)
        {
            // Expects a "links" object on every item. Without one, the indexer chain throws, and
            // the download ends in ErrorWhileDataSynchroniztion. An item with no Photo link yields
            // an empty name.
            if (dataItem["links"]["Photo"] != null)
            {
                return (string)dataItem["links"]["Photo"]["meta"]["name"];
            }
            return "";
        }

        /// <summary>
        /// Convert Diary object to json
        /// </summary>
        /// <param name="diary"></param>
        /// <returns></returns>
        private string DiaryToJson(DiaryModel diary)
        {
            // Builds {"data":{"type":"PatientsDiary", ...}} with all fields flat inside "data".
            // With ServerID 42 it writes "id":"42" and "ServerID":"42"; with ServerID 0 it writes
            // only "ServerID":"".
            var stringWriter = new System.IO.StringWriter();
            using (var writer = new Newtonsoft.Json.JsonTextWriter(stringWriter))
            {
                writer.WriteStartObject();
                writer.WritePropertyName("data");
                writer.WriteStartObject();
                writer.WritePropertyName("type");
                writer.WriteValue("PatientsDiary");

                if (diary.ServerID > 0)
                {
                    writer.WritePropertyName("id");
                    writer.WriteValue(Convert.ToString(diary.ServerID));
                    writer.WritePropertyName("ServerID");
                    writer.WriteValue(Convert.ToString(diary.ServerID));
                }
                else
                {
                    writer.WritePropertyName("ServerID");
                    writer.WriteValue("");
                }
                writer.WritePropertyName("DateTimeContact");
                // The date goes out as UTC with milliseconds, in the same format as the download's
                // ModifiedSince.
                writer.WriteValue(diary.DateTime.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                writer.WritePropertyName("DiaryContents");
                writer.WriteValue(diary.EntryNote);
                writer.WritePropertyName("HowDoYouFeel");
                // The mood is sent as the enum's numeric value in string form, not as its name.
                writer.WriteValue(Convert.ToString((int)diary.EntryMood));
                writer.WritePropertyName("PatientDiaryPhotoOperation");
                writer.WriteValue(string.IsNullOrEmpty(diary.PatientDiaryPhotoOperation) ? string.Empty : diary.PatientDiaryPhotoOperation);
                writer.WritePropertyName("ContentBase64String");
                // Attachment bytes go inline as base64. With no attachment an empty string is sent
                // rather than leaving the property out.
                writer.WriteValue(diary.DiaryAttachment == null ? string.Empty : Convert.ToBase64String(diary.DiaryAttachment));
                writer.WritePropertyName("FileName");
                writer.WriteValue(string.IsNullOrWhiteSpace(diary.DiaryAttachmentName) ? string.Empty : diary.DiaryAttachmentName);
                writer.WriteEndObject();
                writer.WriteEndObject();
            }

            // Read after the using block, so the writer has been flushed and closed. StringWriter
            // still returns its text after closing.
            return stringWriter.ToString();
        }

        #endregion Private Methods

        /// <summary>
        /// Gets Diaries that are stored in db to show as a list on diary Screen
        /// </summary>
        /// <param name="diaryData"></param>
        /// <returns></returns>
        public async Task GetDiaryListPageDataAsync(DiaryDTO diaryData)
        {
            try
            {
                // The culture task is started here and awaited through WhenAll, so reading its
                // Result below does not block.
                var cultureInfo = GetCultureInfoAsync();
                await Task.WhenAll(GetPageResources(true, ResourceConstants.R_DIARY_GROUP),
                                   GetPageSettings(SettingsConstants.S_DIARY_GROUP, SettingsConstants.S_COMMON_GROUP),
                                   cultureInfo,
                                   new DiaryDatabase().GetDiaryEntriesAsync(diaryData)).ConfigureAwait(false);

                // GetTabs reads settings and resources, so it must run after the WhenAll has
                // loaded them.
                GetTabs(diaryData);

                if (diaryData.Diaries?.Count > 0)
                {
                    diaryData.DiaryGroupList = new List<DiaryGroupModel>();

                    var timeFormat = GetTimeFormat();
                    var diaryDayHeaderFormat = GetDateFormat(SettingsConstants.S_DIARY_DATE_FORMAT_KEY);
                    foreach (var diary in diaryData.Diaries)
                    {
                        // Dates are converted to local time for display with the culture loaded
                        // above.
                        var dateWithDayNameString = GenericMethods.ConvertToLocalDateTimeString(diary.DateTime, GetSettingValueByKey(SettingsConstants.S_DATE_WITH_DAY_NAME_FORMAT_KEY), cultureInfo.Result);
                        // The first two characters of the day-name string are taken. Characters
                        // 3–4 are taken on the line below. A DateWithDayNameFormat setting that
                        // yields fewer than five characters throws here, and the page load ends in
                        // ErrorWhileRetrievingRecords.
                        diary.DiaryDateString = dateWithDayNameString.Substring(0, 2);
                        diary.DiaryDayHeaderDate = GenericMethods.ConvertToLocalDateTimeString(diary.DateTime, diaryDayHeaderFormat, cultureInfo.Result);
                        diary.DiaryTimeString = GenericMethods.ConvertToLocalDateTimeString(diary.DateTime, timeFormat, cultureInfo.Result);
                        diary.DayString = dateWithDayNameString.Substring(3, 2);

                        // Sets the mood icon and colour for each entry as its strings are filled.
                        PicMoodImage(diary);
                    }

                    var diaryGroupDateFormat = GetDateFormat(SettingsConstants.S_DIARY_GROUP_DATE_FORMAT_KEY);

                    // Entries are grouped by their date string in the group format. GroupBy keeps
                    // groups in the order in which their first entry appears in Diaries.
                    foreach (var diaryGroup in diaryData.Diaries.GroupBy(diary => GenericMethods.ConvertToLocalDateTimeString(diary.DateTime, diaryGroupDateFormat, cultureInfo.Result)).ToList())
                    {
                        if (diaryGroup.ToList().Count > 0)
                        {
                            var diaryGroupModel = new DiaryGroupModel { Title = diaryGroup.Key };
                            diaryGroupModel.AddRange(diaryGroup);
                            diaryData.DiaryGroupList.Add(diaryGroupModel);
                        }
                    }

                    // Sorts ascending, groups by the day header, then reverses each group. Entries
                    // at 09:00 and 18:00 on one day and 12:00 on the next give [[18:00, 09:00],
                    // [12:00]], with days oldest first and entries newest first.
                    diaryData.DiaryGroups = diaryData.Diaries.OrderBy(u => u.DateTime).GroupBy(u => u.DiaryDayHeaderDate).Select(grp => grp.OrderByDescending(u => u.DateTime).ToList()).ToList();
                }
                else if (_pageResources?.Resources?.Count > 0)
                {
                    // With no entries, the not-found text is set only if page resources were
                    // loaded. The code below still reports NoError.
                    diaryData.ErrorDescription = GetResourceValueByKey(ResourceConstants.R_NOT_FOUND_DIARY_KEY);
                }

                diaryData.ErrorCode = ErrorCodes.NoError;
            }
            catch (Exception ex)
            {
                diaryData.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
                // The error code's enum name is used as the resource key for its message.
                diaryData.ErrorDescription = GetResourceValueByKey(diaryData.ErrorCode.ToString());
                LogErrors($"{_FILE_NAME}.GetDiaryPageDataAsync()", ex);
            }
        }

        /// <summary>
        /// Gets mood images for Diary list screen
        /// </summary>
        /// <param name="diaryModel"></param>
        private void PicMoodImage(DiaryModel diaryModel)
        {
            // The three known moods share the light highlight colour and differ only in icon. Any
            // other value gets a blank icon on a transparent colour.
            switch (diaryModel.EntryMood)
            {
                case DiaryMoods.Happy:
                    diaryModel.MoodIcon = ImageConstants.I_MOOD_HAPPY_SVG;
                    diaryModel.IconColor = Color.FromHex(Application.Current.Resources[StyleConstants.ST_LIGHT_BACKGROUND_HIGHLIGHT_COLOR].ToString());
                    break;
                case DiaryMoods.Unhappy:
                    diaryModel.MoodIcon = ImageConstants.I_MOOD_NOT_OK_SVG;
                    diaryModel.IconColor = Color.FromHex(Application.Current.Resources[StyleConstants.ST_LIGHT_BACKGROUND_HIGHLIGHT_COLOR].ToString());
                    break;
                case DiaryMoods.JustOK:
                    diaryModel.MoodIcon = ImageConstants.I_MOOD_JUST_OK_SVG;
                    diaryModel.IconColor = Color.FromHex(Application.Current.Resources[StyleConstants.ST_LIGHT_BACKGROUND_HIGHLIGHT_COLOR].ToString());
                    break;
                default:
                    diaryModel.MoodIcon = ImageConstants.I_BLANK_SVG_IMAGE_CHECK;
                    diaryModel.IconColor = Color.Transparent;
                    break;
            }
        }

        /// <summary>
        /// Method to get tabs
        /// </summary>
        /// <param name="DiaryUIResult"></param>
        private void GetTabs(DiaryDTO DiaryUIResult)
        {
            // The setting is split on '|' and each part's text before ':' is used as a resource
            // key. For example, "A:1|B:2" yields keys A and B paired with their resource texts. A
            // missing setting leaves both lists null.
            DiaryUIResult.TabSettings = GetSettingValueByKey(SettingsConstants.S_TABS_TO_SHOW_TIME_LINE_KEY)?.Split('|').ToList();
            DiaryUIResult.DiaryResourceKeys = DiaryUIResult.TabSettings?.Count > 0 ? DiaryUIResult.TabSettings.Select(setting => new KeyValuePair<string, string>(setting.Split(':')[0], GetResourceValueByKey(setting.Split(':')[0]))).ToList() : null;
        }

        /// <summary>
        ///  Get Diary Details
        /// </summary>
        /// <param name="diaryModel"></param>
        public async Task<DiaryModel> GetDiaryAsync(DiaryModel diaryModel)
        {
            try
            {
                using (DiaryDatabase diaryDb = new DiaryDatabase())
                {
                    // The entry is looked up by EntryID, and the returned object replaces the one
                    // passed in.
                    diaryModel = await diaryDb.GetDiaryAsync(diaryModel.EntryID);
                }

                if (diaryModel != null) 
                {
                    // Dates are stored in UTC by SaveDiaryAsync and converted back to local time
                    // here for display.
                    diaryModel.DateTime = diaryModel.DateTime.ToLocalTime();
                    diaryModel.ErrorCode = ErrorCodes.NoError;
                }
                else
                {
                    // An entry that is no longer stored comes back as NotFound, so the page leaves.
                    diaryModel = new DiaryModel { ErrorCode = ErrorCodes.NotFound };
                }
            }
            catch (Exception ex)
            {
                diaryModel.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors($"{_FILE_NAME}.GetDiaryAsync", ex);
            }
            return diaryModel;
        }

        /// <summary>
        /// Create a new Diary entry
        /// </summary>
        /// <param name="diary"></param>
        public async Task SaveDiaryAsync(DiaryModel diary)
        {
            try
            {
                // The caller's object is changed in place, so after this call its DateTime is UTC.
                diary.DateTime = diary.DateTime.ToUniversalTime();
                using (DiaryDatabase diaryDb = new DiaryDatabase())
                {
                    await diaryDb.SaveDiaryAsync(diary);
                }
            }
            catch (Exception ex)
            {
                diary.ErrorCode = ErrorCodes.ErrorWhileInsertingRecords;
                LogErrors($"{_FILE_NAME}.SaveDiaryAsync", ex);
            }
        }

        /// <summary>
        /// Delete Diary
        /// </summary>
        /// <param name="entryId"></param>
        public async Task RemoveDiaryAsync(int entryId, BaseDTO returnResult)
        {
            try
            {
                using (DiaryDatabase diaryDb = new DiaryDatabase())
                {
                    // Removes the entry from the local database by its entry id; no server request
                    // is made here.
                    await diaryDb.RemoveDiaryAsync(entryId);
                }

                returnResult.ErrorCode = ErrorCodes.NoError;
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDeletingRecords;
                LogErrors($"{_FILE_NAME}.RemoveDiaryAsync", ex);
            }
        }

        /// <summary>
        /// Get Diary Attachment
        /// </summary>
        /// <param name="diaryModel"></param>
        public async Task GetDiaryAttachmentAsync(DiaryModel diaryModel, HttpClient httpClient, CancellationToken cancellationToken)
        {
            try
            {
                var response = new ServiceDTO();
                HttpService httpService = new HttpService();
                await httpService.GetAsync<List<KeyValuePair<string, string>>>(response,
                                                                    new HttpRequestModel<List<KeyValuePair<string, string>>>()
                                                                    {
                                                                        CancellationToken = cancellationToken,
                                                                        URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync(SettingsConstants.S_GET_DAIRY_DATA_URL_KEY) + '/' + diaryModel.ServerID.ToString() + "/_files/" + diaryModel.DiaryAttachmentName,
                                                                        QueryParameters = null
                                                                    });

                diaryModel.ErrorCode = response.ErrorCode;
                // The description is copied along with the code, so a failed download reports the
                // service's own message.
                diaryModel.ErrorDescription = response.ErrorDescription;

                // The response must be a JSON object containing "data". A non-object body throws
                // in JObject.Parse and ends in ErrorWhileRetrievingRecords.
                if (response.ErrorCode == ErrorCodes.NoError && !string.IsNullOrWhiteSpace(response.Response) && JObject.Parse(response.Response).ContainsKey("data"))
                {
                    var dataItems = CheckServiceResponseDataAsync(response.Response);
                    if (dataItems != null && dataItems.HasValues)
                    {
                        // Only the first data item is read. Its content must be valid base64, or
                        // Convert throws and the call ends in ErrorWhileRetrievingRecords.
                        var item = dataItems[0];
                        diaryModel.DiaryAttachment = Convert.FromBase64String(Convert.ToString(item["content-base64"]));

                        //Compressed image
                        var result = CompressFile(diaryModel.DiaryAttachment, diaryModel.DiaryAttachmentName, 0.15, string.Empty, 0d);
                        // The second value from CompressFile is stored as the smaller copy next to
                        // the full attachment.
                        diaryModel.DiaryCompressedAttachment = result.Item2;
                        // The compressed copy is named after the original with a prefix, so
                        // photo.jpg becomes Compressed_photo.jpg.
                        diaryModel.DiaryCompressedAttachmentName = "Compressed_" + diaryModel.DiaryAttachmentName;

                        diaryModel.IsSynced = true;
                        // Saving converts the model's DateTime to UTC. A save failure sets
                        // ErrorWhileInsertingRecords on the model instead of throwing.
                        await SaveDiaryAsync(diaryModel);
                    }
                }
            }
            catch (Exception ex)
            {
                diaryModel.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors($"{_FILE_NAME}GetDiaryAttachmentAsync()", ex);
            }
        }
    }
}
