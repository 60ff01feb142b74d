using System;
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// A task (notification or workflow activity) stored in the TasksModel table.
    /// </summary>
    public class TasksModel : BaseDTO
    {
        /// <summary>
        /// Local key: the server id joined with the task type name, e.g. "12WorkflowActivity".
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Id of the task on the server.
        /// </summary>
        public string ServerId { get; set; }

        /// <summary>
        /// Short description (server Description2).
        /// </summary>
        public string ShortDescription { get; set; }

        /// <summary>
        /// Description shown in the task list (server Description1).
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Start date of the task.
        /// </summary>
        public DateTimeOffset StartDate { get; set; }

        /// <summary>
        /// Due date of the task.
        /// </summary>
        public DateTimeOffset EndDate { get; set; }

        /// <summary>
        /// Date from which the task is hidden.
        /// </summary>
        public DateTimeOffset HideDate { get; set; }

        /// <summary>
        /// Date from which the task is shown.
        /// </summary>
        public DateTimeOffset VisibleFromDate { get; set; }

        /// <summary>
        /// Kind of task.
        /// </summary>
        public TaskTypes TaskType { get; set; }

        /// <summary>
        /// Status of the task.
        /// </summary>
        public TaskStatus TaskStatus { get; set; }

        /// <summary>
        /// Communication category of the task.
        /// </summary>
        public CommunicationCategory CommunicationCategory { get; set; }

        /// <summary>
        /// Identifier of the workflow activity instance.
        /// </summary>
        public string WFInstActIdentifier { get; set; }

        /// <summary>
        /// Type of the workflow activity.
        /// </summary>
        public WorkFlowActivityType WFActivityType { get; set; }

        /// <summary>
        /// Explanation text of the workflow activity.
        /// </summary>
        public string WFExplanation { get; set; }

        /// <summary>
        /// Sort position in the task list.
        /// </summary>
        public int SortOrder { get; set; }

        /// <summary>
        /// Whether the task can be done on the mobile app.
        /// </summary>
        public bool SupportMobile { get; set; }

        /// <summary>
        /// Score of a finished questionnaire task.
        /// </summary>
        public double QuestionnaireScore { get; set; }

        /// <summary>
        /// Whether the status is known to the server.
        /// </summary>
        public bool IsSynced { get; set; }
    }

    /// <summary>
    /// Tasks moved between the server, the service and the database.
    /// </summary>
    public class TasksDTO : BaseDTO
    {
        /// <summary>
        /// The tasks.
        /// </summary>
        public List<TasksModel> Tasks { get; set; }
    }

    /// <summary>
    /// One row of the task list screen.
    /// </summary>
    public class TasksListUIModel
    {
        /// <summary>
        /// Server id of the task.
        /// </summary>
        public string TaskServerId { get; set; }

        /// <summary>
        /// Kind of task.
        /// </summary>
        public TaskTypes TaskType { get; set; }

        /// <summary>
        /// Status of the task.
        /// </summary>
        public TaskStatus TaskStatus { get; set; }

        /// <summary>
        /// Type of the workflow activity.
        /// </summary>
        public WorkFlowActivityType WFActivityType { get; set; }

        /// <summary>
        /// Identifier of the workflow activity instance.
        /// </summary>
        public string WFInstActIdentifier { get; set; }

        /// <summary>
        /// Short description.
        /// </summary>
        public string ShortDescription { get; set; }

        /// <summary>
        /// Description shown in the row.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Due date.
        /// </summary>
        public DateTimeOffset EndDate { get; set; }

        /// <summary>
        /// Whether the task can be done on the mobile app.
        /// </summary>
        public bool SupportMobile { get; set; }

        /// <summary>
        /// Date from which the task is shown.
        /// </summary>
        public DateTimeOffset VisibleFromDate { get; set; }

        /// <summary>
        /// Score of a finished questionnaire task.
        /// </summary>
        public double QuestionnaireScore { get; set; }

        /// <summary>
        /// Whether the score is shown.
        /// </summary>
        public bool IsScorePresent { get; set; }

        /// <summary>
        /// Due date formatted for display.
        /// </summary>
        public string EndDateString { get; set; }

        /// <summary>
        /// Colour of the date text.
        /// </summary>
        public Color TaskDateColor { get; set; }

        /// <summary>
        /// Embedded image path of the task icon.
        /// </summary>
        public string TaskIcon { get; set; }
    }

    /// <summary>
    /// Data of the task list screen: tabs and the tasks of the selected tab.
    /// </summary>
    public class TasksListUIDTO : BaseDTO
    {
        /// <summary>
        /// Tasks shown in the list.
        /// </summary>
        public List<TasksListUIModel> Tasks { get; set; }

        /// <summary>
        /// Tab settings, each "ResourceKey:Status1,Status2".
        /// </summary>
        public List<string> TabSettings { get; set; }

        /// <summary>
        /// Resource key and text of each tab.
        /// </summary>
        public List<KeyValuePair<string, string>> TaskResourceKeys { get; set; }

        /// <summary>
        /// Title of the list.
        /// </summary>
        public string ListTitle { get; set; }
    }
}
