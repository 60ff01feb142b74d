/*
 * Stores dashboard layout settings locally by turning generic settings rows into
 * DashboardSettingModel rows, and reads them back by group. SaveDashboardSettingsAsync runs in one
 * transaction: when lastSyncedDate equals the default date it first empties the table, then
 * deletes settings flagged IsDeleted and upserts the rest by Id. Each SettingsValue is parsed
 * through MapSettingToDashboardSettingAsync. GetDashboardSettingsAsync returns a group's settings
 * whose Sequence is above -1, each joined to its menu entry's Target.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// Data access class for the dashboard settings of App
    /// </summary>
    public class DashboardSettingsDatabase : BaseDatabase
    {
        /// <summary>
        /// Maps the setting to customer dashboard setting asynchronous.
        /// </summary>
        /// <param name="dashboardSetting">The customer dashboard setting.</param>
        /// <param name="setting">The setting.</param>
        private void MapSettingToDashboardSettingAsync(DashboardSettingModel dashboardSetting, SettingsModel setting)
        {
            dashboardSetting.Id = setting.SettingId;
            dashboardSetting.GroupKey = setting.GroupName;
            // SettingsValue must hold at least five '|'-separated fields, in the order page, view
            // type, record count, sequence and setting key, with an optional sixth data field.
            // "|One|| 2 |Key" gives ToDisplay None, NoOfRecords 0, Sequence 2, SettingKey "Key"
            // and Data null.
            string[] configurations = setting.SettingsValue.Split('|');
            dashboardSetting.ToDisplay = string.IsNullOrWhiteSpace(configurations[0]) ? Pages.None : configurations[0].ToEnum<Pages>(true);
            dashboardSetting.ViewType = string.IsNullOrWhiteSpace(configurations[1]) ? DashboardViewType.One : configurations[1].ToEnum<DashboardViewType>(true);
            // Numbers are parsed with en-US culture, so the device locale does not change the
            // result. A blank count becomes 0.
            dashboardSetting.NoOfRecords = string.IsNullOrWhiteSpace(configurations[2]) ? 0 : Convert.ToInt32(configurations[2], new CultureInfo("en-US"));
            // A blank sequence becomes -1, which GetDashboardSettingsAsync filters out, so such a
            // setting is stored but never returned.
            dashboardSetting.Sequence = string.IsNullOrWhiteSpace(configurations[3]) ? -1 : Convert.ToInt32(configurations[3].Trim(), new CultureInfo("en-US"));
            dashboardSetting.SettingKey = configurations[4];
            dashboardSetting.Data = configurations.Length > 5 ? configurations[5] : null;
        }

        /// <summary>
        /// Saves the customer dashboard settings asynchronous.
        /// </summary>
        /// <param name="dashboardSettings">The customer dashboard settings.</param>
        public async Task SaveDashboardSettingsAsync(SettingsDTO dashboardSettings, DateTimeOffset lastSyncedDate)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                // A default lastSyncedDate marks a full sync, so the table is rebuilt from this
                // batch alone. Any other date applies the batch as changes to the existing rows.
                if (lastSyncedDate == GenericMethods.GetDefaultDateTime())
                {
                    //clean all and recreate
                    transaction.Execute("DELETE FROM DashboardSettingModel");
                }

                // One timestamp is used for every row written in this batch.
                var lastModifiedDate = GenericMethods.GetUTCDateTime();
                foreach (var setting in dashboardSettings.Settings)
                {
                    if (setting.IsDeleted)
                    {
                        transaction.Execute("DELETE FROM DashboardSettingModel WHERE Id = ?", setting.SettingId);
                    }
                    else
                    {
                        var dashboardSetting = new DashboardSettingModel();
                        //Map the setting to DashboardSetting
                        MapSettingToDashboardSettingAsync(dashboardSetting, setting);
                        // SELECT 1 only tests whether the row exists; the returned model's fields
                        // are not read.
                        var result = transaction.FindWithQuery<DashboardSettingModel>("SELECT 1 FROM DashboardSettingModel WHERE Id = ?", setting.SettingId);
                        if (result == null)
                        {
                            // CreatedOn is written only on insert, so updates keep the original
                            // creation time.
                            transaction.Execute("INSERT INTO DashboardSettingModel (Id, GroupKey, ToDisplay, ViewType, NoOfRecords, Sequence, SettingKey, Data, CreatedOn, LastModifiedOn) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ? )",
                                dashboardSetting.Id, dashboardSetting.GroupKey, dashboardSetting.ToDisplay, dashboardSetting.ViewType, dashboardSetting.NoOfRecords, dashboardSetting.Sequence, dashboardSetting.SettingKey, dashboardSetting.Data,
                                lastModifiedDate, lastModifiedDate);
                        }
                        else
                        {
                            transaction.Execute("UPDATE DashboardSettingModel SET GroupKey = ?, ToDisplay = ?, ViewType = ?, NoOfRecords = ?, Sequence = ?, SettingKey = ?, Data = ?, LastModifiedOn = ?  WHERE ID = ?",
                                dashboardSetting.GroupKey, dashboardSetting.ToDisplay, dashboardSetting.ViewType, dashboardSetting.NoOfRecords, dashboardSetting.Sequence, dashboardSetting.SettingKey, dashboardSetting.Data, lastModifiedDate, dashboardSetting.Id);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Gets the customer dashboard settings asynchronous.
        /// </summary>
        /// <param name="settingsList">The settings list.</param>
        /// <param name="groupName">Name of the group.</param>
        public async Task GetDashboardSettingsAsync(DashboardSettingsDTO settingsList, string groupName)
        {
            // The -1 bound hides settings without a sequence. The LEFT JOIN keeps settings that
            // have no matching menu row, and the menu's Target is returned in LastModifiedBy.
            settingsList.DashboardSettings = await DataBaseConnection.SqlConnection.QueryAsync<DashboardSettingModel>("SELECT t1.*,t2.Target AS LastModifiedBy FROM DashboardSettingModel t1 LEFT JOIN MenuModel t2 ON t1.SettingKey = t2.SettingKey WHERE t1.GroupKey = ? AND t1.Sequence > ?", groupName, -1);
        }
    }
}
