using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;
using TaskStatus = TalmeDor.UK.Utilities.Enums.TaskStatus;

namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// This class contains methods and properties related to Tasks module. All methods, properties or any other members regarding Tasks must be included in this class.
    /// </summary>
    public class TasksService : BaseService
    {

        #region Class Level Members

        //Defining FILE_NAME private consant string variable and set to name of the current class
        private const string _FILE_NAME = "TasksService";

        #endregion

        #region  Web Service Interaction Methods

        /// <summary>
        /// This method fetches the list of Tasks from the Server which has been modified since the last sync.
        /// </summary>
        /// <param name="returnResult">Result of the method execution with all required data to be returned to the user</param>
        /// <param name="httpClient">Http Client to be used in request</param>
        /// <param name="lastSyncedDate">Last synced date as recorded by the App</param>
        /// <param name="cancellationToken">Used to propagate notification that operation should be canceled.</param>
        internal async Task SyncTasksFromServerAsync(BaseDTO returnResult, HttpClient httpClient, DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            try
            {
                ServiceDTO response = new ServiceDTO();
                #region "Get Tasks List"

                await new HttpService().GetAsync(response,
                                    new HttpRequestModel<List<KeyValuePair<string, string>>>
                                    {
                                        URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("GetTasksUrlKey"),
                                        QueryParameters = new Dictionary<string, string> { { "ModifiedSince", lastSyncedDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ") }, { "page[size]" , "500" } },
                                        CancellationToken = cancellationToken
                                    });
                // The server's error code is copied before parsing, so the caller sees an HTTP
                // failure even when no data is processed. An exception later in this method
                // replaces it with the method's own exception code.
                returnResult.ErrorCode = response.ErrorCode;
                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    JToken resp = CheckServiceResponseDataAsync(response.Response);
                    if (resp != null && resp.HasValues)
                    {
                        #region "Process data"

                        // Only Communication and WFIActivity items are kept; any other Type is
                        // dropped before mapping. Id joins the server id with the type name so
                        // that items from different types with the same server id stay distinct in
                        // local storage. For example, id "12" with Type "WFIActivity" gives
                        // Id "12WFIActivity", while ServerId stays "12" for uploads.
                        TasksDTO tasksData = new TasksDTO
                        {
                            // Select data from Json Object into TasksModel
                            Tasks = (from dataItem in resp
                                     where dataItem["Type"].ToString().ToEnum<TaskTypes>(ignoreCase: true) == TaskTypes.Communication || dataItem["Type"].ToString().ToEnum<TaskTypes>(ignoreCase: true) == TaskTypes.WFIActivity
                                     select new TasksModel
                                     {
                                         // Blank fields get fixed defaults: a due date and
                                         // visible-from date of the current UTC time, Open status,
                                         // the ShowExplanation activity type, and SupportMobile
                                         // true. Every downloaded task is marked IsSynced so it is
                                         // not sent back up.
                                         SortOrder = Convert.ToInt32(dataItem["SortOrder"]),
                                         TaskType = string.IsNullOrWhiteSpace(Convert.ToString(dataItem["Type"])) ? TaskTypes.Communication : Convert.ToString(dataItem["Type"]).ToEnum<TaskTypes>(ignoreCase: true),
                                         ServerId = (string)dataItem["id"],
                                         Id = (string)dataItem["id"] + (string.IsNullOrWhiteSpace(Convert.ToString(dataItem["Type"])) ? TaskTypes.Communication : Convert.ToString(dataItem["Type"]).ToEnum<TaskTypes>(ignoreCase: true)).ToString(),
                                         ShortDescription = (string)(dataItem["Description2"]),
                                         Description = (string)(dataItem["Description1"]),
                                         EndDate = string.IsNullOrWhiteSpace(Convert.ToString(dataItem["DateTimeDue"])) ? GenericMethods.GetUTCDateTime() : (DateTimeOffset)(dataItem["DateTimeDue"]),
                                         VisibleFromDate = string.IsNullOrWhiteSpace(Convert.ToString(dataItem["WFIVisibleFromDate"])) ? GenericMethods.GetUTCDateTime() : (DateTimeOffset)(dataItem["WFIVisibleFromDate"]),
                                         TaskStatus = string.IsNullOrWhiteSpace(Convert.ToString(dataItem["NotificationStatus"])) ? TaskStatus.Open : Convert.ToString(dataItem["NotificationStatus"]).ToEnum<TaskStatus>(true),
                                         WFActivityType = string.IsNullOrWhiteSpace(Convert.ToString(dataItem["WFActivityType"])) ? WorkFlowActivityType.ShowExplanation : dataItem["WFActivityType"].ToString().ToEnum<WorkFlowActivityType>(true),
                                         WFExplanation = (string)(dataItem["WFExplanation"]),
                                         WFInstActIdentifier = (string)(dataItem["WFInstActIdentifier"]),
                                         SupportMobile = string.IsNullOrWhiteSpace(Convert.ToString(dataItem["SupportMobile"])) ? true : Convert.ToBoolean((string)(dataItem["SupportMobile"])),

                                         IsSynced = true
                                     }).ToList()
                        };
                        #endregion 

                        //Update the content into local database for all fetched Tasks
                        if (tasksData.Tasks?.Count > 0)
                        {
                            // The store is written and RecordCount is set only when at least one
                            // task passes the type filter. An empty or filtered-out response
                            // leaves RecordCount unchanged.
                            await new TasksDatabase().SaveTasksAsync(tasksData);
                            returnResult.RecordCount = tasksData.Tasks.Count;
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported through returnResult and never rethrown, so
                // the caller has to check ErrorCode.
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors($"{_FILE_NAME}.{nameof(SyncTasksFromServerAsync)}", ex);
            }
        }

        /// <summary>
        /// This method updates the status of Tasks, syncronized with server, from the App to the Server.
        /// </summary>
        /// <param name="syncFor">Specifies whether task sync is part of overall data sync or not</param>
        /// <param name="returnResult">Result of the method execution with all required data to be returned to the user</param>
        /// <param name="httpClient">Http Client to be used in request</param>
        /// <param name="cancellationToken">Used to propagate notification that operation should be canceled.</param>
        internal async Task SyncTasksToServerAsync(DataSyncFor syncFor, BaseDTO returnResult, HttpClient httpClient, CancellationToken cancellationToken)
        {
            try
            {
                TasksDTO tasksData = new TasksDTO();
                // Only tasks that the database returns as pending upload are processed. When there
                // are none, returnResult is left untouched.
                await new TasksDatabase().GetTasksForSyncToServeAsync(tasksData);
                if (tasksData.Tasks?.Count > 0)
                {

                    //Upload each pending Tasks to the server
                    foreach (TasksModel task in tasksData.Tasks)
                    {
                        // A new response is created for each task, so one task's result never
                        // carries over to the next.
                        var response = new ServiceDTO();                                                
                        #region Get Education Content notification and all data into a json string

                        //Check if the workflow activity is viewed, then finish it on the server
                        if (task.TaskStatus == TaskStatus.Read && task.TaskType == TaskTypes.WFIActivity)
                        {
                            // Both ShowExplanation and Explanation activities are finished on the
                            // server once they are viewed. Other activity types get no post here.
                            if (task.WFActivityType == WorkFlowActivityType.ShowExplanation || task.WFActivityType == WorkFlowActivityType.Explanation)
                            {
                                await new HttpService().PostAsync(response,
                                        new HttpRequestModel<string>
                                        {
                                            URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("PostFinishWorkflowActivityUrlKey"),
                                            ContentToSend = MapShowExplanationTaskModelToJson(task.WFInstActIdentifier),
                                            CancellationToken = cancellationToken
                                        });
                            }
                        }

                        //call API to save in notification table as well
                        if (task.TaskStatus == TaskStatus.Read && task.WFActivityType == WorkFlowActivityType.ShowExplanation)
                        {
                            // A Read ShowExplanation task is also reported as education content.
                            // The status name is sent as the content state.
                            await new HttpService().PostAsync(response,
                                        new HttpRequestModel<string>
                                        {
                                            URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("PostEducationContentUrlKey"),
                                            ContentToSend = EducationTaskToJson(task),
                                            CancellationToken = cancellationToken
                                        });
                        }

                        #endregion

                        // The task's error code is stored for each task, so the first failure
                        // found after the loop identifies which task failed.
                        task.ErrorCode = response.ErrorCode;

                        //Update the code into local database for Task
                        if (response.ErrorCode == ErrorCodes.NoError)
                        {
                            task.IsSynced = true;
                        }
                        else if (IsTokenError(response)) // WL-2554 : Check for Token error and stop syncing
                        {
                            // On a token error the loop stops. The remaining tasks keep IsSynced
                            // false and are picked up again on the next sync.
                            break;
                        }
                    }
                    // This runs after the loop even when it ended early, so tasks already uploaded
                    // are still marked as synced.
                    await new TasksDatabase().UpdateTasksSyncStatusAsync(tasksData);

                    //Prepare the error response, if there are any records failed to sync                
                    MapErrorResponse(returnResult, tasksData.Tasks.Count, tasksData.Tasks.FirstOrDefault(c => c.ErrorCode != ErrorCodes.NoError));
                }
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors($"{nameof(TasksService)}{nameof(SyncTasksToServerAsync)}()", ex);
            }
        }


        /// <summary>
        /// This method returns a json string to be posted to the web service for updating the Education Content notification status.
        /// </summary>
        /// <param name="taskModel">The Task model having the data to be synched</param>
        /// <returns>Json string json string to be posted to the web service</returns>
        private string EducationTaskToJson(TasksModel taskModel)
        {
            StringWriter stringWriter = new StringWriter();
            JsonTextWriter jsonTextWriter = new JsonTextWriter(stringWriter);

            #region Write the Json for the Task Notification status update
            // Produces
            // {"data":{"type":"SaveContentNotificationAndLog","Notification":<ServerId>,"EducationContentState":"<status>"}},
            // for example "Read" as the state.
            jsonTextWriter.WriteStartObject();
            jsonTextWriter.WritePropertyName("data");
            jsonTextWriter.WriteStartObject();
            jsonTextWriter.WritePropertyName("type");
            jsonTextWriter.WriteValue("SaveContentNotificationAndLog");
            jsonTextWriter.WritePropertyName("Notification");
            jsonTextWriter.WriteValue(taskModel.ServerId);
            jsonTextWriter.WritePropertyName("EducationContentState");
            jsonTextWriter.WriteValue(taskModel.TaskStatus.ToString());
            jsonTextWriter.WriteEndObject();
            jsonTextWriter.WriteEndObject();
            #endregion

            return stringWriter.ToString();
        }

        /// <summary>
        /// Maps the finish workflow activity request as json string
        /// </summary>
        /// <param name="activityIdentifier">Identifier of the workflow activity instance to be finished</param>
        /// <returns>Json string to be posted to the web service</returns>
        private string MapShowExplanationTaskModelToJson(string activityIdentifier)
        {
            StringWriter stringWriter = new StringWriter();
            JsonTextWriter jsonTextWriter = new JsonTextWriter(stringWriter);

            #region Write the Json for the Task Notification status update
            // Produces
            // {"data":{"type":"FinishWorkflowActivity","WFInstActIdentifier":<identifier>}}.
            jsonTextWriter.WriteStartObject();
            jsonTextWriter.WritePropertyName("data");
            jsonTextWriter.WriteStartObject();
            jsonTextWriter.WritePropertyName("type");
            jsonTextWriter.WriteValue("FinishWorkflowActivity");
            jsonTextWriter.WritePropertyName("WFInstActIdentifier");
            jsonTextWriter.WriteValue(activityIdentifier);
            jsonTextWriter.WriteEndObject();
            jsonTextWriter.WriteEndObject();
            #endregion

            return stringWriter.ToString();
        }

        #endregion

        #region Business Methods

        /// <summary>
        /// Calls the method to get list of tasks and prepares the UI controls
        /// </summary>
        /// <param name="isRefreshRequest">Specifies if this call is because "Pull to Refresh" or normal UI workflow</param>
        /// <param name="recordCount">Specifies the no. of records to be fetched</param>
        /// <param name="selectedTabIndex">Specifies the index of selected Tabs</param>
        /// <param name="tasksPageData">Reference object to be updated with the output of the method execution to be returned to the user</param>
        public async Task GetTasksListDataAsync(bool isRefreshRequest, int recordCount, int selectedTabIndex, TasksListUIDTO tasksPageData)
        {
            try
            {
                // A refresh skips loading resources and relies on TabSettings already being set on
                // tasksPageData by an earlier non-refresh call.
                if (!isRefreshRequest)
                {
                    // Get the Resources for the UI elements
                    await GetTabResoucesAndSettingAsync(tasksPageData);
                }

                // Get the task statuses to show for the selected tab
                List<TaskStatus> taskStatus = tasksPageData.TabSettings?[selectedTabIndex]?.Split(':')?[1].Split(',').Select(enumValue => enumValue.ToEnum<TaskStatus>(true)).ToList();

                // The culture lookup is started before the database queries so that all three run
                // together. It finishes inside Task.WhenAll, which means reading .Result below
                // does not block.
                var currentCultureInfoTask = new LanguageService().GetCultureInfoAsync();

                // The database object is disposed only after both queries have completed.
                using (TasksDatabase tasksDb = new TasksDatabase())
                {
                    await Task.WhenAll(
                            tasksDb.GetTasksAsync(tasksPageData, recordCount, taskStatus),
                            tasksDb.GetOpenTasksCountAsync(tasksPageData),
                            currentCultureInfoTask
                        );
                }
                // The format and highlight colour are resolved for every task, and the icon is
                // chosen per task.
                if (tasksPageData.Tasks?.Count > 0)
                {
                    // To display the label for Score for Questionnaire
                    // Update the UI specific data to the response
                    string dtFormat = GetDateFormat("EndDateTimeFormatKey");
                    // The date format is read once, outside the loop, and reused for every task.
                    tasksPageData.Tasks.ForEach(taskdata =>
                    {
                        // Check whether the quest score has a value or not
                        if (taskdata.QuestionnaireScore > 0)
                        {
                            taskdata.IsScorePresent = true;
                        }

                        taskdata.EndDateString = GenericMethods.ApplyFormatInDateTimeString(taskdata.EndDate, dtFormat, currentCultureInfoTask.Result);
                        // This needs the key LightBackgroundHighlightColor in the application
                        // resources. A missing key throws and is caught below as a list error.
                        taskdata.TaskDateColor = Color.FromHex(Application.Current.Resources["LightBackgroundHighlightColor"].ToString());
                        // Workflow activities choose their icon by activity type, and other tasks
                        // by task type. The setting value is appended to the embedded image
                        // namespace.
                        taskdata.TaskIcon = taskdata.TaskType != TaskTypes.WFIActivity ?
                                                "TalmeDor.UK.Images." + GetSettingValueByKey(taskdata.TaskType.ToString()) :
                                                "TalmeDor.UK.Images." + GetSettingValueByKey(taskdata.WFActivityType.ToString());
                    });
                    // ErrorCode is set to NoError only when tasks were found. In the empty case
                    // only ErrorDescription is set.
                    tasksPageData.ErrorCode = ErrorCodes.NoError;
                }
                else
                {
                    // When recordCount is -1 the whole resource text is shown; otherwise only the
                    // part before the first '|'. For example, "A|B" gives "A".
                    tasksPageData.ErrorDescription = (recordCount == -1) ? GetResourceValueByKey("NoTaskFoundLabelTextKey") : GetResourceValueByKey("NoTaskFoundLabelTextKey").Split('|')[0];
                }
            }
            catch (Exception ex)
            {
                // The error description is looked up from the error code so the screen can display
                // it.
                tasksPageData.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
                tasksPageData.ErrorDescription = GetErrorDescription(tasksPageData.ErrorCode.ToString());
                LogErrors($"{nameof(TasksService)}.{nameof(GetTasksListDataAsync)}()", ex);
            }
        }

        /// <summary>
        /// This method updates the status of a Task
        /// </summary>
        /// <param name="taskServerID">Specifies the Task for which update the status</param>
        /// <param name="taskStatus">Specifies the new Status</param>
        /// <param name="returnResult">Result of the method execution with all required data to be returned to the user</param>
        public async Task UpdateTaskStatusAsync(string taskServerID, TaskStatus taskStatus, BaseDTO returnResult)
        {
            try
            {
                using (TasksDatabase tasksDb = new TasksDatabase())
                {
                    await tasksDb.UpdateTaskStatusAsync(taskServerID, taskStatus, returnResult);
                }
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileUpdatingRecords;
                LogErrors($"{nameof(TasksService)}.{nameof(UpdateTaskStatusAsync)}()", ex);
            }
        }

        /// <summary>
        /// This method fetches the Task details
        /// </summary>
        /// <param name="taskId">Specifies the Task for which to recieve the data</param>
        /// <param name="tasksUIData">Result of the method execution with all required data to be returned to the user</param>
        public async Task GetTaskDataAsync(string taskId, EducationContentUIModel tasksUIData)
        {
            try
            {
                TasksModel taskData;
                using (TasksDatabase tasksDb = new TasksDatabase())
                {
                    taskData = await tasksDb.GetTaskDataAsync(taskId);
                }

                if (taskData != null)
                {
                    tasksUIData.WFExplanation = taskData.WFExplanation;
                    tasksUIData.RecordCount = 1;
                }
                else
                {
                    tasksUIData.RecordCount = 0;
                }
                // A missing task still reports Success; RecordCount of 0 is what tells the caller
                // that nothing was found.
                tasksUIData.ErrorCode = ErrorCodes.NoError;
            }
            catch (Exception ex)
            {
                tasksUIData.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors($"{nameof(TasksService)}.{nameof(GetTaskDataAsync)}", ex);
            }
        }

        /// <summary>
        /// This method fetches all resource values from database, to be used in Tasks list screen and add them to tasksPageData list.
        /// </summary>
        /// <param name="tasksPageData">Reference object to be updated with the output of the method execution to be returned to the user</param>
        private async Task GetTabResoucesAndSettingAsync(TasksListUIDTO tasksPageData)
        {
            try
            {
                // Resources and settings load in parallel. After ConfigureAwait(false) the
                // following lines may run off the UI thread; they only read values that have
                // already been loaded.
                await Task.WhenAll(
                    GetPageResources(getCommonResources: true, groups: new[] { "TasksGroup", "MenuGroup" }),
                    GetPageSettings(groups: new[] { "TasksGroup" })
                ).ConfigureAwait(false);

                // Each tab entry has the form "ResourceKey:Status1,Status2", and entries are
                // separated by '|'. For example, "OpenTab:Open,Viewed|DoneTab:Read" describes two
                // tabs. The status list after the colon is what filters the tasks for the selected
                // tab.
                tasksPageData.TabSettings = GetSettingValueByKey("TabsToShowOptionsKey")?.Split('|').ToList();
                // Fetch the Resource Keys and the Resource Text values
                tasksPageData.TaskResourceKeys = tasksPageData.TabSettings?.Count > 0
                                                      ? tasksPageData.TabSettings.Select<string, KeyValuePair<string, string>>(GetTabResourceKeyValue).ToList()
                                                      : null;
                tasksPageData.ListTitle = GetResourceValueByKey("TaskMenuGroup");
            }
            catch (Exception ex)
            {
                LogErrors($"{nameof(TasksService)}.{nameof(GetTabResoucesAndSettingAsync)}()", ex);
                // The exception is rethrown so that GetTasksListDataAsync sets its own error code
                // and description.
                throw;
            }
        }

        private KeyValuePair<string, string> GetTabResourceKeyValue(string setting)
        {
            // The part before the colon serves both as the resource key and as the key that looks
            // up the tab's display text.
            return new KeyValuePair<string, string>(setting.Split(':')[0], GetResourceValueByKey(setting.Split(':')[0]));
        }

        #endregion

    }
}
