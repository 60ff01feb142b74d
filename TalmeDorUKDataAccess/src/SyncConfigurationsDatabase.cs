using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// Data access class for the sync configurations: which table syncs, in which direction, for
    /// which page and sync group, in which order and at which logins.
    /// </summary>
    public class SyncConfigurationsDatabase : BaseDatabase
    {
        /// <summary>
        /// Maps a setting of SyncFromServerGroup or SyncToServerGroup to a sync configuration. The
        /// setting group gives the direction; the value holds
        /// "TableName|PageName|SyncGroup|Sequence|SyncTimes|SyncTypes", e.g.
        /// "Tasks|TasksListView|Todo|1|FirstAndRestTime|FirstAsyncRestSync". Names are parsed ignoring case; all six fields are needed.
        /// </summary>
        private void MapSettingToSyncConfiguration(SyncConfigurationModel syncConfiguration, SettingsModel setting)
        {
            syncConfiguration.Id = setting.SettingId;
            syncConfiguration.GroupName = setting.GroupName.ToEnum<ServiceSyncGroups>(true);
            string[] configurations = setting.SettingsValue.Split('|');
            syncConfiguration.TableName = configurations[0].Trim().ToEnum<DataSyncFor>(true);
            syncConfiguration.PageName = configurations[1].Trim().ToEnum<Pages>(true);
            syncConfiguration.SyncGroup = configurations[2].Trim().ToEnum<ServiceSyncGroups>(true);
            syncConfiguration.Sequence = string.IsNullOrWhiteSpace(configurations[3]) ? 0 : Convert.ToInt32(configurations[3].Trim(), new CultureInfo("en-US"));
            syncConfiguration.SyncTimes = configurations[4].Trim().ToEnum<SyncTimes>(true);
            syncConfiguration.SyncTypes = configurations[5].Trim().ToEnum<SyncTypes>(true);
        }

        /// <summary>
        /// Saves the sync configurations. A default last-sync date means a full download, so the
        /// table is cleared first; settings flagged deleted remove their row.
        /// </summary>
        public async Task SaveSyncConfigurationAsync(SettingsDTO syncSettings, DateTimeOffset lastSyncedDate)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                if (lastSyncedDate == GenericMethods.GetDefaultDateTime())
                {
                    transaction.Execute("DELETE FROM SyncConfigurationModel");
                }

                var lastModifiedDate = GenericMethods.GetUTCDateTime();
                foreach (var setting in syncSettings.Settings)
                {
                    if (setting.IsDeleted)
                    {
                        transaction.Execute("DELETE FROM SyncConfigurationModel WHERE Id = ?", setting.SettingId);
                    }
                    else
                    {
                        var syncConfiguration = new SyncConfigurationModel();
                        MapSettingToSyncConfiguration(syncConfiguration, setting);
                        if (transaction.FindWithQuery<SyncConfigurationModel>("SELECT 1 FROM SyncConfigurationModel WHERE Id = ?", setting.SettingId) == null)
                        {
                            transaction.Execute("INSERT INTO SyncConfigurationModel (Id, GroupName, TableName, PageName, SyncGroup, Sequence, SyncTimes, SyncTypes, CreatedOn, LastModifiedOn) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                                syncConfiguration.Id, syncConfiguration.GroupName, syncConfiguration.TableName, syncConfiguration.PageName, syncConfiguration.SyncGroup, syncConfiguration.Sequence,
                                syncConfiguration.SyncTimes, syncConfiguration.SyncTypes, lastModifiedDate, lastModifiedDate);
                        }
                        else
                        {
                            transaction.Execute("UPDATE SyncConfigurationModel SET GroupName = ?, TableName = ?, PageName = ?, SyncGroup = ?, Sequence = ?, SyncTimes = ?, SyncTypes = ?, LastModifiedOn = ? WHERE Id = ?",
                                syncConfiguration.GroupName, syncConfiguration.TableName, syncConfiguration.PageName, syncConfiguration.SyncGroup, syncConfiguration.Sequence,
                                syncConfiguration.SyncTimes, syncConfiguration.SyncTypes, lastModifiedDate, syncConfiguration.Id);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Gets the configurations of the page for the given sync groups. Entries meant only for the
        /// first login are left out after it, and entries meant only for later logins on it.
        /// </summary>
        public async Task GetSyncConfigurationsAsync(SyncConfigurationDTO syncConfigurationData, Pages pageName, bool isFirstTime, params ServiceSyncGroups[] syncGroups)
        {
            var parameters = new object[] { pageName, isFirstTime ? SyncTimes.RestTimeOnly : SyncTimes.FirstTimeOnly }
                                .Concat(syncGroups.Cast<object>()).ToArray();
            syncConfigurationData.Configurations = await DataBaseConnection.SqlConnection.QueryAsync<SyncConfigurationModel>(
                $"SELECT * FROM SyncConfigurationModel WHERE PageName = ? AND SyncTimes <> ? AND SyncGroup IN ({string.Join(", ", syncGroups.Select(group => "?"))}) ORDER BY Sequence",
                parameters).ConfigureAwait(false);
            syncConfigurationData.RecordCount = syncConfigurationData.Configurations.Count;
        }
    }
}
