/*
 * Keeps the local TasksModel table in step with server data and user actions through the shared
 * connection in DataBaseConnection. Incoming tasks are upserted in one transaction, keyed by
 * ServerId plus TaskType. A status change made on the device clears IsSynced, so
 * GetTasksForSyncToServeAsync picks the row up. UpdateTasksSyncStatusAsync sets the flag again for
 * tasks the caller reports as synced. The read methods fill the passed DTO rather than returning
 * data, and they leave out tasks whose VisibleFromDate is still in the future; GetStatusString
 * builds the numeric IN list that GetTasksAsync uses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using TaskStatus = TalmeDor.UK.Utilities.Enums.TaskStatus;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// Tasks database class
    /// </summary>
    public class TasksDatabase : BaseDatabase
    {
        /// <summary>
        /// Save tasks to local database
        /// </summary>
        /// <param name="tasksData">Tasks Data model</param>
        public async Task SaveTasksAsync(TasksDTO tasksData)
        {
            // The whole batch is written in one transaction, so an exception part-way through
            // leaves none of it applied.
            await DataBaseConnection.SqlConnection.RunInTransactionAsync(
                transaction =>
                {
                    foreach (var task in tasksData.Tasks)
                    {
                        // The timestamp is written onto the incoming model itself, so the caller's
                        // DTO carries it after the call; on insert it fills both CreatedOn and
                        // LastModifiedOn.
                        task.LastModifiedOn = GenericMethods.GetUTCDateTime();
                        // A row matches only when both ServerId and TaskType agree, so the same
                        // ServerId with a different TaskType is stored as a separate row.
                        var taskData = transaction.FindWithQuery<TasksModel>("SELECT * FROM TasksModel WHERE ServerId = ? AND TaskType = ?", task.ServerId,task.TaskType);

                        if (taskData == null)
                        {
                            transaction.Execute(
                                    "INSERT INTO TasksModel(Id, ServerId, ShortDescription, Description, StartDate, EndDate, HideDate, VisibleFromDate, TaskType, TaskStatus, CommunicationCategory, WFInstActIdentifier, WFActivityType, WFExplanation, SortOrder, SupportMobile, CreatedOn, LastModifiedOn) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", task.Id, task.ServerId, task.ShortDescription, task.Description, task.StartDate, task.EndDate, task.HideDate, task.VisibleFromDate, task.TaskType, task.TaskStatus, task.CommunicationCategory, task.WFInstActIdentifier, task.WFActivityType, task.WFExplanation, task.SortOrder, task.SupportMobile, task.LastModifiedOn, task.LastModifiedOn);
                        }
                        else
                        {
                            // ServerId and TaskType only select the row and are not rewritten, and
                            // IsSynced is not touched by this update.
                            transaction.Execute(
                                   "UPDATE TasksModel SET Id = ?, ShortDescription = ?, Description = ?, StartDate = ?, EndDate = ?, HideDate = ?, VisibleFromDate = ?, TaskStatus = ?, CommunicationCategory = ?, WFInstActIdentifier = ?, WFActivityType = ?, WFExplanation = ?, SortOrder = ?, SupportMobile = ?, LastModifiedOn = ? WHERE ServerId = ? AND TaskType = ?", task.Id, task.ShortDescription, task.Description, task.StartDate, task.EndDate, task.HideDate, task.VisibleFromDate, task.TaskStatus, task.CommunicationCategory, task.WFInstActIdentifier, task.WFActivityType, task.WFExplanation, task.SortOrder, task.SupportMobile, task.LastModifiedOn, task.ServerId, task.TaskType);
                        }
                    }
                });
        }

        /// <summary>
        /// Update task status
        /// </summary>
        /// <param name="taskServerId">Task server id</param>
        /// <param name="taskStatus">Task status</param>
        /// <param name="returnResult">Return Result</param>
        /// <returns>Task</returns>
        public async Task UpdateTaskStatusAsync(string taskServerId, TaskStatus taskStatus, BaseDTO returnResult)
        {
            // Every row with this ServerId, whatever its TaskType, gets the new status, and
            // IsSynced = 0 queues it for GetTasksForSyncToServeAsync.
            await DataBaseConnection.SqlConnection.QueryAsync<TasksModel>(
                                                                     "UPDATE TasksModel SET TaskStatus = ? , LastModifiedOn=?, IsSynced = 0 WHERE ServerId = ? ", taskStatus, GenericMethods.GetUTCDateTime(), taskServerId);
            // This line runs only after the statement completes; if it throws, returnResult keeps
            // its previous error code.
            returnResult.ErrorCode = ErrorCodes.NoError;

        }

        /// <summary>
        /// Update task Sync status
        /// </summary>
        /// <param name="taskData">Sync task status</param>
        /// <returns>Task</returns>
        public async Task UpdateTasksSyncStatusAsync(TasksDTO taskData)
        {
            // Only tasks the caller flagged as synced are marked, and the other rows keep their
            // stored value. Rows are matched by local Id, not ServerId, and each update runs as
            // its own statement outside a transaction.
            var taskStatus = taskData.Tasks.Where(c => c.IsSynced).ToList();

            foreach (var task in taskStatus)
            {
                await DataBaseConnection.SqlConnection.QueryAsync<TasksModel>(
                                                                       "UPDATE TasksModel SET IsSynced = 1 WHERE Id = ?", task.Id);
            }
        }

        /// <summary>
        /// Get tasks details
        /// </summary>
        /// <param name="taskData">Tasks Data</param>
        /// <param name="recordCount">Record count to fetch the records</param>
        /// <param name="taskStatus">Task statuses to fetch</param>
        /// <returns>Task Task</returns>
        public async Task GetTasksAsync(TasksListUIDTO taskData, int recordCount, List<TaskStatus> taskStatus)
        {
            // This is local midnight of today, expressed in UTC. For example, a device one hour
            // ahead of UTC gets 23:00 UTC of the previous day.
            taskData.LastModifiedOn = GenericMethods.GetUTCDateTime().ToLocalTime().Date.ToUniversalTime();
            // A value of -1 means no limit, and any other value, 0 included, is appended as a
            // LIMIT clause.
            string limit = recordCount != -1 ? $"LIMIT {recordCount}" : "";

            // Both queries share the same filter and ordering. Only a status list without Open or
            // InProgress also reads QuestionnaireScore. Tasks sort by SortOrder, then EndDate,
            // TaskType and case-insensitive Description.
            taskData.Tasks = (taskStatus.Contains(TaskStatus.InProgress) || taskStatus.Contains(TaskStatus.Open)) ?
                    await DataBaseConnection.SqlConnection.QueryAsync<TasksListUIModel>(
                                                   "SELECT ServerId as TaskServerId, TaskType, TaskStatus, WFActivityType, WFInstActIdentifier, ShortDescription, Description, EndDate, SupportMobile, VisibleFromDate FROM TasksModel WHERE TaskStatus IN (" + GetStatusString(taskStatus) + ") AND VisibleFromDate <= ? ORDER BY SortOrder, EndDate, TaskType, LOWER(Description)" + limit, GenericMethods.GetUTCDateTime())

                    : await DataBaseConnection.SqlConnection.QueryAsync<TasksListUIModel>(
                                                   "SELECT ServerId as TaskServerId, TaskType, TaskStatus, WFActivityType, WFInstActIdentifier, ShortDescription, Description, EndDate, SupportMobile, VisibleFromDate, QuestionnaireScore FROM TasksModel WHERE TaskStatus IN (" + GetStatusString(taskStatus) + ") AND VisibleFromDate <= ? ORDER BY SortOrder, EndDate, TaskType, LOWER(Description)" + limit, GenericMethods.GetUTCDateTime());
        }

        /// <summary>
        /// Get open tasks count
        /// </summary>
        /// <param name="taskData">Tasks Data</param>
        /// <returns>Task Task</returns>
        public async Task GetOpenTasksCountAsync(BaseDTO taskData)
        {
            // This is the same local-midnight-in-UTC value that GetTasksAsync sets.
            taskData.LastModifiedOn = GenericMethods.GetUTCDateTime().ToLocalTime().Date.ToUniversalTime();
            // Counts the Open and InProgress tasks that are already visible, the same set that
            // GetTasksAsync lists for those two statuses with no limit.
            taskData.RecordCount = await DataBaseConnection.SqlConnection.Table<TasksModel>().Where(
                t => (t.TaskStatus == TaskStatus.InProgress || t.TaskStatus == TaskStatus.Open) && t.VisibleFromDate <= System.DateTimeOffset.UtcNow)?.CountAsync();
        }

        /// <summary>
        /// Get Tasks to sync data to server
        /// </summary>
        /// <param name="taskDetails">class</param>
        /// <returns>Task</returns>
        public async Task GetTasksForSyncToServeAsync(TasksDTO taskDetails)
        {
            // Returns full rows whose IsSynced is still 0, such as those changed by
            // UpdateTaskStatusAsync and not yet confirmed through UpdateTasksSyncStatusAsync.
            taskDetails.Tasks = await DataBaseConnection.SqlConnection.QueryAsync<TasksModel>(
                                                   @"SELECT * FROM TasksModel WHERE IsSynced = 0");
        }

        /// <summary>
        /// Get TAsksData for given Task Id
        /// </summary>
        /// <returns>TAsksModel Task</returns>
        public async Task<TasksModel> GetTaskDataAsync(string taskId)
        {
            // Looks up by ServerId only. When several TaskTypes share it, the first row returned
            // is used, and null comes back when none matches.
            return (await DataBaseConnection.SqlConnection.QueryAsync<TasksModel>("SELECT * FROM TasksModel WHERE ServerId = ?", taskId)).FirstOrDefault();
        }

        /// <summary>
        /// Get Status String from TaskStatus Enum
        /// </summary>
        /// <param name="taskStatus">Task Status List</param>
        /// <returns>Status String</returns>
        private string GetStatusString(List<TaskStatus> taskStatus)
        {
            var statusStr = string.Empty;
            foreach (var task in taskStatus)
            {
                // Each status becomes its numeric value followed by a comma, and the trailing
                // comma is trimmed. Statuses that convert to 1 and 3 give "1,3", and an empty list
                // gives an empty string.
                statusStr += System.Convert.ToInt16(task).ToString() + ",";
            }
            return statusStr.TrimEnd(',');
        }


    }
}
