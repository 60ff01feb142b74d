/*
 * Fetches education content from a server, stores it in the local education content database, and
 * prepares it for the list, category and detail screens. In the sync path,
 * SyncEducationContentsFromServerAsync gets query parameters from MapParameters, filters the
 * returned rows, maps each one through MapJTokenToEducationContents and saves the batch.
 * SyncURLForCustomContentItemAsync fetches and saves the URL for one in-app item. On the UI side,
 * GetEducationsAsync loads stored items and resources, builds category groups and sets icons, and
 * FilteredListData caps or searches those groups. GetEducationTaskContentAsync loads a single
 * item, fetching a missing URL on demand, and MapEducationDataToUIModel turns it into body text.
 * Results and errors go back through the DTO the caller passes in, and exceptions are logged and
 * reported as ErrorCodes.Error.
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
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Forms;

namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    ///     EducationService
    /// </summary>
    public class EducationService : BaseService
    {
        /// <summary>
        /// Local Variable
        /// </summary>
        private const string _FILE_NAME = "EducationService";

        #region "Server Sync"
        /// <summary>
        /// SyncEducationContentsFromServerAsync
        /// </summary>
        /// <param name="returnResult"></param>
        /// <returns></returns>
        internal async Task SyncEducationContentsFromServerAsync(BaseDTO returnResult, HttpClient httpClient, DataSyncFor syncFor, DateTimeOffset lastSyncDateTime, CancellationToken cancellationToken)
        {
            // Any exception in the request, parsing or save is caught below and reported only as
            // ErrorCodes.Error in returnResult; nothing is rethrown to the caller.
            try
            {
                var response = new ServiceDTO();
                var httpService = new HttpService();

                // The relative URL comes from the setting stored under
                // "GetEducationContentUrlKey", and the query string comes from MapParameters, so
                // the sync mode decides which rows the server returns.
                await httpService.GetAsync(response, new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    CancellationToken = cancellationToken,
                    URLWithoutBaseURL = await (new SettingsService()).GetSettingsValueByKeyAsync("GetEducationContentUrlKey"),
                    QueryParameters = MapParameters(syncFor, lastSyncDateTime)
                });


                //Assign Error properties
                returnResult.ErrorCode = response.ErrorCode;

                // Rows are parsed only after a successful response; with any other error code,
                // returnResult keeps that code and RecordCount is left untouched.
                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    // The response is treated as a list of rows, and a null or empty list ends the
                    // sync without saving anything.
                    var dataList = CheckServiceResponseDataAsync(response.Response);

                    if (dataList != null && dataList.HasValues)
                    {
                        // Rows with a blank AssignedFrom, id or Type are dropped before mapping,
                        // because those three fields build the local ID and select the content
                        // type; for example, a row with an empty Type never reaches
                        // MapJTokenToEducationContents.
                        var educationContent = new EducationDTO
                        {
                            Educations = dataList.Where(dataItem => !string.IsNullOrWhiteSpace((string)dataItem["AssignedFrom"])
                                && !string.IsNullOrWhiteSpace((string)dataItem["id"])
                                && !string.IsNullOrWhiteSpace((string)dataItem["Type"]))
                                               .Select((dataItem) => MapJTokenToEducationContents(dataItem)).ToList()
                        };

                        // The batch is saved only when it is non-empty, so RecordCount counts the
                        // rows that passed the filter, not the raw server row count.
                        if (educationContent.Educations?.Count > 0)
                        {
                            //Save To Education Contents
                            await (new EducationContentDatabase()).SaveEducationContentAsync(educationContent,false);

                            returnResult.RecordCount = educationContent.Educations.Count;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //Error Code And Description Assign
                returnResult.ErrorCode = ErrorCodes.Error;
                //Log Error
                LogErrors(_FILE_NAME + ".SyncEducationContentsFromServerAsync", ex);
            }
        }

        /// <summary>
        /// MapParameters
        /// </summary>
        /// <param name="syncFor"></param>
        /// <param name="lastSyncDateTime"></param>
        /// <returns></returns>
        private Dictionary<string, string> MapParameters(DataSyncFor syncFor, DateTimeOffset lastSyncDateTime)
        {
            // A notification sync asks for notification-assigned items and adds DoGetURLs=1, which
            // the default request leaves out. Both requests send ModifiedSince as a UTC timestamp
            // with milliseconds and ask for pages of 500. For example, a last sync at 14:30:00 at
            // +01:00 is sent with the time part 13:30:00.000Z.
            if (syncFor == DataSyncFor.NotificationEducationContent)
            {
                return new Dictionary<string, string>
                {
                    { "AssignedFrom",ActivityAssignedFrom.Notifications.ToString() },
                    { "DoGetURLs","1"},
                    { "ModifiedSince", lastSyncDateTime.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") },
                    {"page[size]","500" }
                };
            }
            // Every DataSyncFor value other than NotificationEducationContent falls through to
            // these default-assignment parameters.
            return new Dictionary<string, string>
                {
                    { "AssignedFrom",ActivityAssignedFrom.Default.ToString() },
                    { "ModifiedSince", lastSyncDateTime.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") },
                    {"page[size]","500" }
                };
        }

        /// <summary>
        /// SyncURLForCustomContentItemAsync
        /// </summary>
        /// <param name="returnResult"></param>
        /// <param name="httpClient"></param>
        /// <param name="recordID"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task SyncURLForCustomContentItemAsync(BaseDTO returnResult, HttpClient httpClient, string recordID, CancellationToken cancellationToken)
        {
            // As with the bulk sync, failures end up as ErrorCodes.Error in returnResult and are
            // logged, not rethrown.
            try
            {
                var response = new ServiceDTO();
                var httpService = new HttpService();

                // The single record is requested by sending recordID under the "RecordIID" query
                // key, to the path stored in the "GetURLForCustomContentItemKey" setting.
                await httpService.GetAsync(response, new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    CancellationToken = cancellationToken,
                    URLWithoutBaseURL = await (new SettingsService()).GetSettingsValueByKeyAsync("GetURLForCustomContentItemKey"),
                    QueryParameters = new Dictionary<string, string>()
                {
                     {"RecordIID",recordID }
                }
                });


                //Assign Error properties
                returnResult.ErrorCode = response.ErrorCode;
                // The error description is copied here as well as the code, because
                // GetEducationTaskContentAsync passes both on to the UI model when this fetch
                // fails.
                returnResult.ErrorDescription = response.ErrorDescription;

                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    // Only rows that carry a non-blank URL are turned into models below; the other
                    // fields of the stored item are not part of this payload.
                    var dataList = CheckServiceResponseDataAsync(response.Response);

                    if (dataList != null && dataList.HasValues)
                    {
                        // Each row is keyed "1-" plus the record id; this matches the key
                        // MapJTokenToEducationContents builds for in-app content only while
                        // ActivityAssignedFrom.Default has the numeric value 1, so the URL
                        // row lands on the existing item.
                        var educationContent = new EducationDTO
                        {
                            Educations = dataList.Where(dataItem => !string.IsNullOrWhiteSpace((string)dataItem["URL"]))
                                               .Select((dataItem) => new EducationContentModel
                                               {
                                                   ServerId = recordID,
                                                   AssignedFrom = ActivityAssignedFrom.Default,
                                                   ID = 1 + "-" + recordID,
                                                   URL = (string)dataItem["URL"]
                                               }).ToList()
                        };

                        // RecordCount is set only after a non-empty save, and
                        // GetEducationTaskContentAsync reads it to decide whether to reload the
                        // item; the database object is disposed by the using block.
                        if (educationContent.Educations?.Count > 0)
                        {
                            using (var educationContentDB = new EducationContentDatabase())
                            {
                                //Save To Education Contents
                                await educationContentDB.SaveEducationContentAsync(educationContent, true);
                            }

                            returnResult.RecordCount = educationContent.Educations.Count;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //Error Code And Description Assign
                returnResult.ErrorCode = ErrorCodes.Error;
                //Log Error
                LogErrors(_FILE_NAME + ".SyncURLForCustomContentItemAsync", ex);
            }
        }

        /// <summary>
        /// MapJTokenToEducationContents
        /// </summary>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        private EducationContentModel MapJTokenToEducationContents(JToken dataItem)
        {
            // A string cast of a missing field gives null, and a blank ContentItem maps to 0;
            // otherwise it is read as a long. AssignedFrom and Type are parsed from their strings
            // with ToEnum.
            var educationContent = new EducationContentModel
            {
                ServerId = (string)dataItem["id"],

                AssignedFrom = ((string)dataItem["AssignedFrom"]).ToEnum<ActivityAssignedFrom>(true),

                Notification = (string)dataItem["Notification"],
                CategoryName = (string)dataItem["CategoryName"],
                ContentItem = string.IsNullOrWhiteSpace((string)dataItem["ContentItem"]) ? 0 : (long)dataItem["ContentItem"],
                ContentItemName = (string)dataItem["ContentItemName"],
                Name = (string)dataItem["Name"],
                Type = ((string)dataItem["Type"]).ToEnum<ContentItemTypes>(true),
                Explanation = (string)dataItem["Explanation"],
                Culture = (string)dataItem["Culture"]
            };

            // The local ID joins the numeric AssignedFrom value and the server id, so one server
            // record assigned from two sources is stored as two rows; for example, AssignedFrom
            // value 1 and id "42" give "1-42".
            educationContent.ID = ((int)educationContent.AssignedFrom) + "-" + educationContent.ServerId;


            // ShowLibrary is set only for default-assigned items that carry the flag: "Yes" gives
            // true and any other non-blank text gives false. A blank flag leaves the model's own
            // default.
            if (educationContent.AssignedFrom == ActivityAssignedFrom.Default && !string.IsNullOrWhiteSpace((string)dataItem["ShowAsDefaultEducationContent"]))
            {
                educationContent.ShowLibrary = ((string)dataItem["ShowAsDefaultEducationContent"] == "Yes") ? true : false;
            }

            // Only the fields that belong to the item's type are read; types with no case here,
            // such as QuestionnaireURL, keep just the common fields.
            switch (educationContent.Type)
            {
                case ContentItemTypes.Text:
                    educationContent.Text = Convert.ToString(dataItem["Text"]);
                    break;
                case ContentItemTypes.Video:
                    educationContent.VideoData = Convert.ToString(dataItem["Video_EmbeddedCode"]);
                    break;
                case ContentItemTypes.Document:
                    educationContent.DocumentType = Convert.ToString(dataItem["Document_Type"]);
                    educationContent.DocumentName = Convert.ToString(dataItem["Document_Name"]);
                    educationContent.DocumentURL = Convert.ToString(dataItem["Document_Url"]);
                    // During mapping, before the database save, the base64 document is also handed
                    // to the platform IDataViewer from DependencyService to be saved as a PDF,
                    // with DocumentName as its title.
                    educationContent.DocumentContentBase64 = Convert.ToString(dataItem["DocumentContentBase64"]);

                    (DependencyService.Get<IDataViewer>()).SavePDFFile(
                        new EducationContentUIModel
                        {
                            ContentTitle = educationContent.DocumentName,
                            WebViewContent = educationContent.DocumentContentBase64
                        });
                    break;

                // Custom items carry a link and are stored the same way as URL items.
                case ContentItemTypes.URL:
                case ContentItemTypes.Custom:
                    // URL and Custom items read the same three link fields, and a missing field
                    // becomes an empty string through Convert.ToString.
                    educationContent.URL = Convert.ToString(dataItem["URL"]);
                    educationContent.URLCaption = Convert.ToString(dataItem["URL_Caption"]);
                    educationContent.URLDescription = Convert.ToString(dataItem["URL_Description"]);
                    break;
            }




            return educationContent;
        }
        #endregion

        #region "Get Education Contents On UI Side"

        /// <summary>
        /// GetEducationsAsync
        /// </summary>
        /// <param name="educationData"></param>
        /// <param name="noOfRecordsToDesplay"></param>
        /// <returns></returns>
        public async Task GetEducationsAsync(EducationDTO educationData, int noOfRecordsToDesplay, string settingKey, string educationCategory)
        {
            // Any failure sets ErrorCodes.Error with its matching description on educationData and
            // is logged in the catch below.
            try
            {
                // The settings task is started on its own so that its Result can be read after
                // WhenAll without blocking, since it has finished by then.
                var noOfEducationContentTask = (new SettingsService()).GetSettingsValueByKeyAsync("NoOfEducationContentKey");
                // Resources, stored items and the per-category count setting load in parallel;
                // because of ConfigureAwait(false), the rest of the method may continue off the UI
                // thread.
                await Task.WhenAll(new Task[]{ GetPageResources(true, "EducationContentPageGroup", "EducationCategoryGroup","MenuGroup"),
                                               (new EducationContentDatabase()).GetEducationsAsync(educationData, noOfRecordsToDesplay, educationCategory),
                                               noOfEducationContentTask}).ConfigureAwait(false);

                // With no category, the title uses resource key "M93"; otherwise the category name
                // itself is looked up as a resource key, and the raw category name is used when no
                // resource text exists.
                educationData.ListTitle = GetResourceValueByKey(string.IsNullOrWhiteSpace(educationCategory) ? "M93" : educationCategory);
                if (string.IsNullOrWhiteSpace(educationData.ListTitle))
                {
                    educationData.ListTitle = educationCategory;
                }

                if (educationData.Educations?.Count > 0)
                {
                    educationData.EducationCategoryGroups = new List<EducationCategoryGroupModel>();

                    // Education Contents Screen Contents
                    if (noOfRecordsToDesplay > -1)
                    {
                        // A record count of -1 or less selects the category screen. Any other
                        // value puts all loaded items into one group titled from
                        // EducationContentTitleKey and tagged with settingKey.
                        var educationCategoryGroup = new EducationCategoryGroupModel
                        {
                            Title = GetResourceValueByKey("EducationContentTitleKey"),
                            SettingKey = settingKey
                        };
                        educationCategoryGroup.AddRange(educationData.Educations);
                        educationData.EducationCategoryGroups.Add(educationCategoryGroup);

                    }
                    else
                    {
                        // Education Categories Screen Contents
                        educationData.SearchText = GetResourceValueByKey("EducationContentSearchTextKey");
                        // The configured per-category count is parsed with Convert.ToInt32, and
                        // FilteredListData later uses it to cap each group and decide on the More
                        // button.
                        educationData.NoOfCategoryItemToDisplay = Convert.ToInt32(noOfEducationContentTask.Result);


                        // Items are grouped by CategoryName. Each group's title is the resource
                        // text for that name, or the name itself when none exists, in upper case.
                        foreach (var group in educationData.Educations.GroupBy(x => x.CategoryName).ToList())
                        {
                            if (group.ToList()?.Count > 0)
                            {

                                // GetResources is called before calling this method so, will work
                                var groupTitle = GetResourceValueByKey(Convert.ToString(group.Key));

                                var newGroup = new EducationCategoryGroupModel
                                {
                                    Title = (string.IsNullOrWhiteSpace(groupTitle) ? group.Key : groupTitle)?.ToUpper()
                                };
                                newGroup.AddRange(group);
                                educationData.EducationCategoryGroups.Add(newGroup);
                            }
                        }

                        // Groups are sorted by their upper-case display titles, so the category
                        // screen shows them alphabetically rather than in load order.
                        educationData.EducationCategoryGroups = educationData.EducationCategoryGroups.OrderBy(x => x.Title).ToList();
                    }
                    // Icons are set on every item on both screens; Custom and QuestionnaireURL
                    // share one icon, and any type without a case gets the default icon.
                    educationData.Educations.ForEach(content =>
                    {
                        // Education Placeholder Icon

                        switch (content.Type)
                        {
                            case ContentItemTypes.Text:
                                content.Icon = "TalmeDor.UK.Images.Edu-text.svg";
                                break;

                            case ContentItemTypes.URL:
                                content.Icon = "TalmeDor.UK.Images.Edu-url.svg";
                                break;


                            case ContentItemTypes.Video:
                                content.Icon = "TalmeDor.UK.Images.Edu-video.svg";
                                break;

                            case ContentItemTypes.Document:
                                content.Icon = "TalmeDor.UK.Images.Edu-doc.svg";
                                break;

                            case ContentItemTypes.Custom:
                                content.Icon = "TalmeDor.UK.Images.Edu-comp.svg";
                                break;
                            case ContentItemTypes.QuestionnaireURL:
                                content.Icon = "TalmeDor.UK.Images.Edu-comp.svg";
                                break;
                            default:
                                content.Icon =  "Video-Circle-Blue.svg";
                                break;
                        }
                    });

                    // NoError is set only here. When nothing is found, ErrorCode stays as the
                    // database call left it and only the not-found description is added.
                    educationData.ErrorCode = ErrorCodes.NoError;
                }
                else
                {
                    educationData.ErrorDescription = GetErrorDescription("NotFoundEducationKey");
                }
            }
            catch (Exception ex)
            {
                educationData.ErrorCode = ErrorCodes.Error;
                educationData.ErrorDescription = GetErrorDescription(educationData.ErrorCode.ToString());
                LogErrors(_FILE_NAME + ".GetEducationsAsync()", ex);
            }
        }

        /// <summary>
        /// GetEducationDetail
        /// </summary>
        /// <returns></returns>
        public async Task GetEducationTaskContentAsync(EducationContentUIModel uiDataDTOinstance, string educationId, bool isTaskDetailRequest, WorkFlowActivityType workflowActivityType, HttpClient httpClientInstance, CancellationTokenSource CancellationTokenSourceInstance, params string[] resourceGroups)
        {
            try
            {
                // For the ContentItem and Default activity types, the item is read from the local
                // store into educationData. For any other type, TasksService fills
                // uiDataDTOinstance directly and educationData stays empty, so the mapping below
                // takes its no-record path.
                var educationData = new EducationDTO();

                //Different UI screen need differnet resource group
                await Task.WhenAll(new Task[]{
                    GetPageResources(true, resourceGroups),
                   GetPageSettings("EducationContentGroup"),
                    //Tasks
                    (workflowActivityType == WorkFlowActivityType.ContentItem || workflowActivityType == WorkFlowActivityType.Default) ? (new EducationContentDatabase()).GetEducationContentAsync(educationId, isTaskDetailRequest, educationData) : ((new TasksService()).GetTaskDataAsync(educationId, uiDataDTOinstance))
                }).ConfigureAwait(false);

                // The first loaded item is the one checked for a missing URL, and a null
                // Educations list leaves content null, which skips the fetch.
                var content = educationData.Educations?[0];

                // A missing URL is fetched only for a library (not task-detail) view of in-app URL
                // or Custom content that was found locally, has an empty URL and has
                // internet access; all other cases go straight to mapping.
                if (!isTaskDetailRequest && educationData.RecordCount > 0
                    && content != null && content.AssignedFrom == ActivityAssignedFrom.Default
                    && (content.Type == ContentItemTypes.URL || content.Type == ContentItemTypes.Custom)
                    && string.IsNullOrWhiteSpace(content.URL)  && CheckInternet())
                {
                    // RecordCount is reset so that afterwards it shows only whether the URL fetch
                    // saved a row.
                    educationData.RecordCount = 0;
                    await (new EducationService()).SyncURLForCustomContentItemAsync(educationData, httpClientInstance, educationId, CancellationTokenSourceInstance.Token);
                    if (educationData.ErrorCode == ErrorCodes.NoError)
                    {
                        // If no URL arrived, RecordCount stays 0, and MapEducationDataToUIModel
                        // reports the item as not found unless the UI model already holds records.
                        if (educationData.RecordCount > 0)
                        {
                            using (var educationContentDB = new EducationContentDatabase())
                            {
                                // The item is read again from the store so that the mapping sees
                                // the newly saved URL.
                                await educationContentDB.GetEducationContentAsync(educationId, isTaskDetailRequest, educationData);
                            }
                        }
                    }
                    else
                    {
                        //Error Code And Description Assign
                        uiDataDTOinstance.ErrorCode = educationData.ErrorCode;
                        // On a failed fetch, the fetch's error is passed to the UI model and
                        // mapping is skipped entirely.
                        uiDataDTOinstance.ErrorDescription = educationData.ErrorDescription;
                        return;
                    }

                }

                // The mapping reads RecordCount and Educations from educationData, which by now
                // reflects either the first load or the reload after a URL fetch.
                MapEducationDataToUIModel(uiDataDTOinstance, educationData, workflowActivityType);


            }
            catch (Exception ex)
            {
                uiDataDTOinstance.ErrorCode = ErrorCodes.Error;
                uiDataDTOinstance.ErrorDescription = GetErrorDescription(uiDataDTOinstance.ErrorCode.ToString());
                LogErrors(_FILE_NAME + ".GetEducationTaskContentAsync()", ex);
            }
        }

        /// <summary>
        /// MapEducationDataToUIModel
        /// </summary>
        /// <param name="uiDataDTOinstance"></param>
        /// <param name="educationData"></param>
        private void MapEducationDataToUIModel(EducationContentUIModel uiDataDTOinstance, EducationDTO educationData, WorkFlowActivityType workflowActivityType)
        {
            // RCT-2829 Use resource key
            uiDataDTOinstance.ReadButtonText = GetResourceValueByKey("ReadButtonTextKey");


            // The body is built up in ErrorDescription and copied to WebViewContent at the end.
            // With several items, the last one sets ContentType and the title, while Video and URL
            // bodies are appended.
            if (educationData.RecordCount > 0)
            {
                foreach (var content in educationData.Educations)
                {
                    // This is content type when it comes from Task UI 
                    uiDataDTOinstance.ContentType = (int)content.Type;

                    switch (content.Type)
                    {
                        case ContentItemTypes.Text:
                            uiDataDTOinstance.ErrorDescription = content.Text;
                            break;

                        case ContentItemTypes.Document:
                            uiDataDTOinstance.ContentTitle = content.DocumentName;
                            uiDataDTOinstance.ErrorDescription = content.DocumentContentBase64;
                            break;


                        case ContentItemTypes.Video:

                            uiDataDTOinstance.ContentTitle = content.ContentItemName;
                            uiDataDTOinstance.ContentSubTitle = content.Explanation;

                            // The three characters right after the configured width text are
                            // replaced with "100%" so the player fills the view; for example, with
                            // width text 'width="' and embed code 'width="560"', "560" is removed
                            // and 'width="100%"' results.
                            var width = GetSettingValueByKey("WidthKey");
                            var index = content.VideoData.IndexOf(width, 0) + width.Length;
                            var updatedContentVideoData = content.VideoData.Remove(index, 3);
                            // RCT-3291 - Remove content before new insert
                            content.VideoData = string.Empty;
                            content.VideoData = updatedContentVideoData.Insert(index, "100%");

                            // The adjusted embed code is merged into the text held in the
                            // VideoBodyTextKey setting and appended to the body.
                            uiDataDTOinstance.ErrorDescription += GenericMethods.MergeStringValues(GetSettingValueByKey("VideoBodyTextKey"), new string[] { content.VideoData });
                            break;


                        case ContentItemTypes.URL:
                        case ContentItemTypes.Custom:
                            uiDataDTOinstance.ContentUrl = content.URL;

                            // The link text is the URL caption, or the item Name when the caption
                            // is blank; caption and URL are merged into the UrlBodyTextKey setting
                            // text.
                            uiDataDTOinstance.ErrorDescription += GenericMethods.MergeStringValues(GetSettingValueByKey("UrlBodyTextKey"), new string[] { string.IsNullOrWhiteSpace(content.URLCaption) ? content.Name : content.URLCaption, content.URL });
                            break;


                    }

                }
                uiDataDTOinstance.WebViewContent = uiDataDTOinstance.ErrorDescription;
                uiDataDTOinstance.ErrorCode = ErrorCodes.NoError;
                // RecordCount on the UI model is the number of items mapped, which callers can use
                // to tell found content from the not-found path.
                uiDataDTOinstance.RecordCount = educationData.Educations.Count;
            }
            else
            {
                // D-2413 : Task in On Demand - Bug fix: Educational content appears as no educational content available based on the update internal in background.
                if (uiDataDTOinstance.RecordCount > 0)
                {
                    uiDataDTOinstance.ErrorCode = ErrorCodes.NoError;
                }
                else
                {
                    // When nothing was loaded and the UI model holds no earlier records, the
                    // message key depends on whether a task explanation (ContentItem) or library
                    // content was requested.
                    uiDataDTOinstance.ErrorDescription = GetErrorDescription((workflowActivityType == WorkFlowActivityType.ContentItem) ? "NoTaskExplainationFoundKey" : "NotFoundEducationContentKey");
                    uiDataDTOinstance.RecordCount = 0;
                }
            }


        }

        /// <summary>
        /// FilteredListData
        /// </summary>
        /// <param name="isDefaultDataFilter"></param>
        /// <returns></returns>
        public List<EducationCategoryGroupModel> FilteredListData(EducationDTO educationData, bool isDefaultDataFilter, string educationCategory, string serchedText)
        {
            // On any failure the catch below logs the error and returns the unfiltered groups, so
            // the screen still has data to show.
            try
            {
                //This code is used to find default educaton category item list under education screen.
                if (isDefaultDataFilter)
                {
                    // In the default view, each group is cut to NoOfCategoryItemToDisplay items,
                    // and the last kept item is flagged for a More button when the group had more;
                    // for example, with 3 allowed and 5 items, items 1 to 3 stay and item 3 is
                    // flagged.
                    return educationData.EducationCategoryGroups.Select(x =>
                   {
                       var filteredGroupData = new EducationCategoryGroupModel { Title = x.Title?.ToUpper() };
                       filteredGroupData.AddRange(x.Take(educationData.NoOfCategoryItemToDisplay));
                       if (x.Count > educationData.NoOfCategoryItemToDisplay)
                           filteredGroupData.Last().IsMoreVisible = true; // For Displaying More button
                       return filteredGroupData;
                   }).ToList();

                }

                // This region used to implement filter based on category 
                if (string.IsNullOrWhiteSpace(educationCategory))
                {
                    // With no category, the search runs across all groups, matching serchedText
                    // against the lower-case category name or item name. serchedText itself is not
                    // lowered here, and groups left empty are dropped.
                    return educationData.EducationCategoryGroups.Select(x =>
                    {
                        var filteredGroupData = new EducationCategoryGroupModel { Title = x.Title?.ToUpper() };
                        var filteredData = x.Select(y =>
                        {
                            // IsMoreVisible is reset on the shared item objects themselves, so
                            // flags set by an earlier default view are cleared on the originals
                            // too.
                            y.IsMoreVisible = false; // For now, IsMoreButton not show on filter
                            return y;
                        })?.ToList().FindAll(y => y.CategoryName.ToLower().Contains(serchedText) || y.Name.ToString().ToLower().Contains(serchedText))?.ToList();

                        // The search results are capped with the same per-category count, and the
                        // last kept item is flagged when more matches exist.
                        filteredGroupData.AddRange(filteredData?.Take(educationData.NoOfCategoryItemToDisplay));
                        //Code is used to show doesnt contain any item belong to this filtered search text
                        if (filteredData?.Count > educationData.NoOfCategoryItemToDisplay)
                            filteredGroupData.Last().IsMoreVisible = true;

                        return filteredGroupData;
                    }).Where(z => z.Count > 0).ToList();
                }
                // With a category given, only items whose category equals it (ignoring case) and
                // whose name contains the search text are kept; there is no cap and no More flag.
                return educationData.EducationCategoryGroups.Select(x =>
                {
                    var filteredGroupData = new EducationCategoryGroupModel { Title = x.Title?.ToUpper() };
                    filteredGroupData.AddRange(x.Select(y =>
                    {
                        y.IsMoreVisible = false;
                        return y;
                    })?.ToList().FindAll(y => y.CategoryName.ToLower() == educationCategory.ToLower() && y.Name.ToString().ToLower().Contains(serchedText)));
                    return filteredGroupData;

                }).Where(z => z.Count > 0).ToList();

            }
            catch (Exception ex)
            {
                // The error is logged, and the full unfiltered group list is returned instead of a
                // filtered one.
                LogErrors(_FILE_NAME + ".FilteredListData", ex);
                return educationData.EducationCategoryGroups;
            }


        }


        #endregion
    }
}
