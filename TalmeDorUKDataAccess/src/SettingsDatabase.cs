/*
 * Stores app settings keyed by SettingsKey and GroupName, plus privacy-message settings, and reads
 * them back by key, by group or by enabled flag. SaveAppSettingsAsync applies a synced batch in
 * one transaction. It empties the table first on a full sync, then deletes, inserts or updates
 * each row according to its flag and keys. VerifySettingConfigAsync adds up the rows of three
 * tables and passes the total to VerifyConfig for the Setting sync area.
 */
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalmeDor.UK.DataAccess
{
    public class SettingsDatabase : BaseDatabase
    {
        /// <summary>
        /// Gets the setting asynchronous.
        /// </summary>
        /// <param name="settingsKey">settings Key</param>
        /// <returns></returns>
        public async Task<SettingsModel> GetSettingAsync(string settingsKey)
        {
            // SettingsKey alone is not unique, since saves match on key and group. When a key
            // exists in several groups, one row comes back with no defined order; when none
            // exists, the result is null.
            return await DataBaseConnection.SqlConnection.FindWithQueryAsync<SettingsModel>("SELECT * FROM SettingsModel WHERE SettingsKey = ?", settingsKey);
        }

        /// <summary>
        /// Gets the settings asynchronous.
        /// </summary>
        /// <param name="settingsData">The settings data.</param>
        /// <param name="groupList">The group list.</param>
        public async Task GetSettingsAsync(SettingsDTO settingsData, params string[] groupList)
        {
            // One ? is built per group name, so ("A","B") gives IN (?,?), and the names are bound
            // in the same order.
            string group = string.Join(",", groupList.Select(x => "?"));
            settingsData.Settings = await DataBaseConnection.SqlConnection.QueryAsync<SettingsModel>($"SELECT * FROM SettingsModel WHERE GroupName IN ({group})", groupList.Cast<object>().ToArray());
        }

        /// <summary>
        /// Saves the application settings asynchronous.
        /// </summary>
        /// <param name="settingsData">The settings data.</param>
        /// <param name="lastSyncedDate">The last synced date.</param>
        public async Task SaveAppSettingsAsync(SettingsDTO settingsData, DateTimeOffset lastSyncedDate)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync(transaction =>
            {
                // A default sync date means a full sync, so the table is emptied before the batch
                // is applied.
                if (lastSyncedDate == Utilities.GenericMethods.GetDefaultDateTime())
                {
                    transaction.Execute("DELETE FROM SettingsModel");
                }

                // One timestamp covers the batch. Inserts write it as CreatedOn and
                // LastModifiedOn, and updates write it as LastModifiedOn.
                settingsData.LastModifiedOn = Utilities.GenericMethods.GetUTCDateTime();

                foreach (SettingsModel setting in settingsData.Settings)
                {
                    // Deleted settings are removed by SettingId without an existence check; if no
                    // row matches, nothing is deleted.
                    if (setting.IsDeleted)
                    {
                        transaction.Execute("DELETE FROM SettingsModel WHERE SettingId = ?", setting.SettingId);
                    }
                    else
                    {
                        // Rows match on key and group, and the update uses the stored SettingId,
                        // so the stored ID stays when the incoming one differs.
                        SettingsModel existingSetting = transaction.FindWithQuery<SettingsModel>("SELECT * FROM SettingsModel WHERE SettingsKey = ? AND GroupName = ?",
                        setting.SettingsKey, setting.GroupName);

                        if (existingSetting == null)
                        {
                            //Insert Record
                            transaction.Execute("INSERT INTO SettingsModel (SettingId, SettingsKey, SettingsValue, GroupName, CreatedOn, LastModifiedOn) VALUES(?, ?, ?, ?, ?, ?)",
                                setting.SettingId, setting.SettingsKey, setting.SettingsValue, setting.GroupName, settingsData.LastModifiedOn, settingsData.LastModifiedOn);
                        }
                        else
                        {
                            //Update Record 
                            transaction.Execute("UPDATE SettingsModel SET SettingsValue = ?, LastModifiedOn = ? WHERE SettingId = ?", setting.SettingsValue, settingsData.LastModifiedOn, existingSetting.SettingId);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Saves the privacy message settings asynchronous.
        /// </summary>
        /// <param name="privacyMessageSetting">The privacy message setting</param>
        public async Task SavePrivacyMessageSettingsAsync(PrivacyMessageSettingModel privacyMessageSetting)
        {
            // InsertOrReplace writes by primary key: a row with the same key is replaced whole,
            // otherwise a new row is added.
            await DataBaseConnection.SqlConnection.InsertOrReplaceAsync(privacyMessageSetting);
        }

        /// <summary>
        /// Verifies the setting configuration asynchronous.
        /// </summary>
        /// <param name="settingsConfig">The settings configuration.</param>
        public async Task VerifySettingConfigAsync(BaseDTO settingsConfig)
        {
            // The total covers three tables in one scalar query: 3 sync configuration rows, 5
            // dashboard rows and 40 settings give 48. Unlike the resource count, this one runs
            // outside any transaction.
            settingsConfig.RecordCount = await DataBaseConnection.SqlConnection.ExecuteScalarAsync<int>("SELECT (SELECT COUNT(1) FROM SyncConfigurationModel) +  (SELECT COUNT(1) FROM DashboardSettingModel) + (SELECT COUNT(1) FROM SettingsModel)");

            //Verify Settings Details from SyncConfiguration table
            VerifyConfig(settingsConfig, DataSyncFor.Setting);
        }

        /// <summary>
        /// Gets the privacy message setting asynchronous.
        /// </summary>
        /// <returns>PrivacyMessageSettingModel</returns>
        public async Task<PrivacyMessageSettingModel> GetPrivacyMessageSettingAsync()
        {
            // Returns the first enabled row, or null when no row is enabled; disabled rows are
            // never returned.
            return await DataBaseConnection.SqlConnection.Table<PrivacyMessageSettingModel>().FirstOrDefaultAsync(x => x.IsPrivacyMessageEnabled);
        }
    }
}
