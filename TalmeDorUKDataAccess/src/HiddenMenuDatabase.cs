/*
 * Stores a list of hidden menu keys and values and uses it to remove dashboard settings and menu
 * entries whose target matches a hidden value. SaveHiddenMenuListAsync upserts the list by Key and
 * clears the table first on a full sync. Each of the three check methods takes the last '>'
 * segment of a target and deactivates items whose segment equals a stored Value. They change the
 * DTO passed in, clearing IsActive on matches and replacing the item lists with filtered copies.
 */
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalmeDor.UK.DataAccess
{
    public class HiddenMenuDatabase : BaseDatabase
    {
        /// <summary>
        /// Upserts hiddenMenuData.HiddenMenuItems by Key in one transaction. When lastSyncedDate
        /// equals GenericMethods.GetDefaultDateTime the table is emptied first, so keys absent from
        /// this list are removed; with any other date, stored keys not in the list are kept.
        /// </summary>
        public async Task SaveHiddenMenuListAsync(HiddenMenuUIDTO hiddenMenuData, DateTimeOffset lastSyncedDate)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                if (lastSyncedDate == GenericMethods.GetDefaultDateTime())
                {
                    transaction.Execute($"DELETE FROM {nameof(HiddenMenuModel)}");
                }

                // One time from GetUTCDateTime is stamped on the DTO and used for every row: as
                // CreatedOn and LastModifiedOn on insert, and as LastModifiedOn on update.
                hiddenMenuData.LastModifiedOn = GenericMethods.GetUTCDateTime();
                foreach (HiddenMenuModel item in hiddenMenuData.HiddenMenuItems)
                {

                    // After a full clear every lookup misses, so each item is inserted. A Key
                    // repeated in the list is inserted once and then updated.
                    if (transaction.FindWithQuery<HiddenMenuModel>($"SELECT * FROM { nameof(HiddenMenuModel)} WHERE Key = ? ", item.Key) == null)
                    {
                        transaction.Execute($"INSERT INTO {nameof(HiddenMenuModel)} ({nameof(HiddenMenuModel.Key)}, {nameof(HiddenMenuModel.Value)}, {nameof(HiddenMenuModel.IsActive)}, {nameof(HiddenMenuModel.CreatedOn)}, {nameof(HiddenMenuModel.LastModifiedOn)})" +
                        $"VALUES (?, ?, ?, ?, ?)",
                        item.Key, item.Value, item.IsActive, hiddenMenuData.LastModifiedOn, hiddenMenuData.LastModifiedOn);
                    }
                    else
                    {
                        // Updates keep the stored CreatedOn.
                        transaction.Execute($"UPDATE {nameof(HiddenMenuModel)} SET {nameof(HiddenMenuModel.Value)} = ?, {nameof(HiddenMenuModel.IsActive)} = ?, {nameof(HiddenMenuModel.LastModifiedOn)} = ? WHERE {nameof(HiddenMenuModel.Key)} = ? ",
                        item.Value, item.IsActive, hiddenMenuData.LastModifiedOn, item.Key);
                    }
                }

            });

        }

        /// <summary>
        /// Marks every dashboard setting active, then deactivates those whose LastModifiedBy ends
        /// in a hidden Value, and keeps only the active ones.
        /// </summary>
        public async Task CheckForDashboardHiddenView(DashboardSettingsDTO dashboardSettingData)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                foreach (DashboardSettingModel item in dashboardSettingData.DashboardSettings)
                {
                    // Resetting to true first means a setting that arrived inactive is kept unless
                    // a hidden value matches it.
                    item.IsActive = true;

                    if (!string.IsNullOrWhiteSpace(item.LastModifiedBy))
                    {
                        if (item.LastModifiedBy != "parent" || item.LastModifiedBy != "action")
                        {
                            // "a>b>c" gives "c", and a value with no '>' is used whole. A value
                            // with '>' always uses its last part.
                            var split = item.LastModifiedBy.Split('>');
                            var value = split.Count() > 1 ? split[split.Length - 1] : split[0];
                            // Any stored row with this Value hides the item; that row's own
                            // IsActive is not checked.
                            if (transaction.FindWithQuery<HiddenMenuModel>($"SELECT * FROM {nameof(HiddenMenuModel)} WHERE Value = ? ", value) != null)
                            {
                                item.IsActive = false;
                            }
                        }
                    }
                }
                // The list is replaced by a new filtered list, so references to the old list still
                // hold the hidden settings.
                dashboardSettingData.DashboardSettings = dashboardSettingData.DashboardSettings.Where(x => x.IsActive).ToList();
            });
        }

        /// <summary>
        /// Unlike the dashboard check, IsActive is not reset first, so items already inactive on
        /// entry are also dropped at the end.
        /// </summary>
        public async Task CheckForHiddenMenus(MenuDTO menuData)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                foreach (MenuModel item in menuData.MenuItems)
                {
                    // Items with a blank Target are never looked up and keep their incoming
                    // IsActive.
                    if (!string.IsNullOrWhiteSpace(item.Target))
                    {
                        if (item.Target != "parent" || item.Target != "action")
                        {
                            // A target with '>' uses its last part.
                            var split = item.Target.Split('>');
                            var value = split.Count() > 1 ? split[split.Length - 1] : split[0];
                            if (transaction.FindWithQuery<HiddenMenuModel>($"SELECT * FROM {nameof(HiddenMenuModel)} WHERE Value = ? ", value) != null)
                            {
                                item.IsActive = false;
                            }
                        }
                    }
                }
                menuData.MenuItems = menuData.MenuItems.Where(x => x.IsActive).ToList();
            });
        }

        /// <summary>
        /// Checks and filters only the children of each top-level item; top-level items stay in the
        /// list whatever their Target. Each item's MenuItems must not be null, or the inner foreach
        /// throws.
        /// </summary>
        public async Task CheckForMoreOptionHiddenMenus(MenuDTO menuData)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                foreach (MenuModel item in menuData.MenuItems)
                {
                    foreach (MenuModel subitem in item.MenuItems)
                    {
                        if (!string.IsNullOrWhiteSpace(subitem.Target))
                        {
                            if (subitem.Target != "parent" || subitem.Target != "action")
                            {
                                var split = subitem.Target.Split('>');
                                // A target ending in '>', such as "x>", splits into "x" and "", so
                                // the empty string is the value looked up.
                                var value = split.Count() > 1 ? split[split.Length - 1] : split[0];
                                if (transaction.FindWithQuery<HiddenMenuModel>($"SELECT * FROM {nameof(HiddenMenuModel)} WHERE Value = ? ", value) != null)
                                {
                                    subitem.IsActive = false;
                                }
                            }
                        }
                    }
                    // Children that were inactive on entry are also removed here.
                    item.MenuItems = item.MenuItems.Where(x => x.IsActive).ToList();
                }
            });
        }

    }
}
