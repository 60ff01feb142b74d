using System.Collections.Generic;
using SQLite;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// One app setting (group, key and value) as stored in the SettingsModel table.
    /// </summary>
    public class SettingsModel : BaseDTO
    {
        /// <summary>
        /// Server id of the setting.
        /// </summary>
        [PrimaryKey]
        public long SettingId { get; set; }

        /// <summary>
        /// Group the setting belongs to.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Key of the setting.
        /// </summary>
        public string SettingsKey { get; set; }

        /// <summary>
        /// Value of the setting.
        /// </summary>
        public string SettingsValue { get; set; }

        /// <summary>
        /// True when the server reports the setting as deleted.
        /// </summary>
        [Ignore]
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// A list of settings.
    /// </summary>
    public class SettingsDTO : BaseDTO
    {
        /// <summary>
        /// The settings.
        /// </summary>
        public List<SettingsModel> Settings { get; set; }
    }

    /// <summary>
    /// The privacy message shown to the user, stored as one row.
    /// </summary>
    public class PrivacyMessageSettingModel : BaseDTO
    {
        /// <summary>
        /// Id of the row.
        /// </summary>
        [PrimaryKey]
        public long PrivacyMessageSettingID { get; set; }

        /// <summary>
        /// Whether the privacy message is shown.
        /// </summary>
        public bool IsPrivacyMessageEnabled { get; set; }

        /// <summary>
        /// How many seconds the message is shown.
        /// </summary>
        public long SecondsToShowPrivacyMessage { get; set; }

        /// <summary>
        /// Text of the message.
        /// </summary>
        public string PrivacyMessage { get; set; }
    }

    /// <summary>
    /// Says when and how one table is synced for a sync group.
    /// </summary>
    public class SyncConfigurationModel
    {
        /// <summary>
        /// Id of the setting the configuration comes from.
        /// </summary>
        [PrimaryKey]
        public long Id { get; set; }

        /// <summary>
        /// Sync group of the configuration.
        /// </summary>
        public ServiceSyncGroups GroupName { get; set; }

        /// <summary>
        /// Table (data) that is synced.
        /// </summary>
        public DataSyncFor TableName { get; set; }

        /// <summary>
        /// Page the sync runs for.
        /// </summary>
        public Pages PageName { get; set; }

        /// <summary>
        /// Sync group the page asks for.
        /// </summary>
        public ServiceSyncGroups SyncGroup { get; set; }

        /// <summary>
        /// Order of the sync within its group.
        /// </summary>
        public int Sequence { get; set; }

        /// <summary>
        /// On which logins the sync runs.
        /// </summary>
        public SyncTimes SyncTimes { get; set; }

        /// <summary>
        /// Whether the sync is awaited or runs in the background.
        /// </summary>
        public SyncTypes SyncTypes { get; set; }

        /// <summary>
        /// Date and time the row was created.
        /// </summary>
        public System.DateTimeOffset? CreatedOn { get; set; }

        /// <summary>
        /// Date and time the row was last changed.
        /// </summary>
        public System.DateTimeOffset? LastModifiedOn { get; set; }
    }

    /// <summary>
    /// A list of sync configurations.
    /// </summary>
    public class SyncConfigurationDTO : BaseDTO
    {
        /// <summary>
        /// The sync configurations.
        /// </summary>
        public List<SyncConfigurationModel> Configurations { get; set; }
    }

    /// <summary>
    /// One view on the dashboard, built from a dashboard setting.
    /// </summary>
    public class DashboardSettingModel
    {
        /// <summary>
        /// Id of the setting the view comes from.
        /// </summary>
        [PrimaryKey]
        public long Id { get; set; }

        /// <summary>
        /// Group key of the setting.
        /// </summary>
        public string GroupKey { get; set; }

        /// <summary>
        /// Page or view to display.
        /// </summary>
        public Pages ToDisplay { get; set; }

        /// <summary>
        /// How the view is laid out.
        /// </summary>
        public DashboardViewType ViewType { get; set; }

        /// <summary>
        /// Number of records the view shows.
        /// </summary>
        public int NoOfRecords { get; set; }

        /// <summary>
        /// Position on the dashboard; -1 hides the view.
        /// </summary>
        public int Sequence { get; set; }

        /// <summary>
        /// Menu setting key of the view.
        /// </summary>
        public string SettingKey { get; set; }

        /// <summary>
        /// Optional extra data of the view.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// Target of the view's menu item, filled by the read query.
        /// </summary>
        public string LastModifiedBy { get; set; }

        /// <summary>
        /// False when the view is hidden by a hidden menu.
        /// </summary>
        [Ignore]
        public bool IsActive { get; set; }

        /// <summary>
        /// Date and time the row was created.
        /// </summary>
        public System.DateTimeOffset? CreatedOn { get; set; }

        /// <summary>
        /// Date and time the row was last changed.
        /// </summary>
        public System.DateTimeOffset? LastModifiedOn { get; set; }
    }

    /// <summary>
    /// The views of the dashboard.
    /// </summary>
    public class DashboardSettingsDTO : BaseDTO
    {
        /// <summary>
        /// The dashboard views.
        /// </summary>
        public List<DashboardSettingModel> DashboardSettings { get; set; }
    }
}
