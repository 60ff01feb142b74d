/*
 * Stores synced menu items in the MenuModel table and reads them back as a tree for one screen
 * location. SaveMenuListAsync applies a batch inside one transaction, matching rows on SettingKey,
 * and empties the table first when the sync date is the default value. GetMenuDataAsync picks a
 * query by location and attaches the logged-in patient's photo and full name to profile-page
 * entries. It then fills each item's MenuItems by calling GetNestedData recursively, one query per
 * parent. The hierarchy level passed down shrinks by one at each tier, and that limits how deep
 * the recursion goes.
 */
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalmeDor.UK.DataAccess
{
    public class MenuDatabase : BaseDatabase
    {
        /// <summary>
        /// Saves the menu list asynchronous.
        /// </summary>
        /// <param name="menuData">The menu data.</param>
        /// <param name="lastSyncedDate">The last synced date.</param> 
        /// <returns></returns>
        public async Task SaveMenuListAsync(MenuDTO menuData, DateTimeOffset lastSyncedDate)
        {
            // The delete, the timestamp and every upsert run in one transaction, so an exception
            // on any row rolls the whole batch back.
            await DataBaseConnection.SqlConnection.RunInTransactionAsync(transaction =>
            {
                // A default last-sync date marks a full sync: the table is emptied so rows the
                // server no longer sends don't survive. On any other date, rows missing from the
                // batch are kept.
                if (lastSyncedDate == Utilities.GenericMethods.GetDefaultDateTime())
                {
                    transaction.Execute("DELETE FROM MenuModel");
                }

                // One timestamp serves the whole batch. New rows get it as both CreatedOn and
                // LastModifiedOn, and updated rows get it as LastModifiedOn.
                menuData.LastModifiedOn = Utilities.GenericMethods.GetUTCDateTime();

                foreach (MenuModel menu in menuData.MenuItems)
                {
                    // SettingKey is the match key for both this lookup and the UPDATE's WHERE
                    // clause. Two incoming items with the same SettingKey therefore leave the
                    // later one's values: the first is inserted and the second updates it.
                    MenuModel existingMenu = transaction.FindWithQuery<MenuModel>("SELECT * FROM MenuModel WHERE SettingKey = ? ",
                        menu.SettingKey);

                    // ItemLocation is stored as its integer value, which the read queries compare
                    // against (int)location.
                    if (existingMenu == null)
                    {
                        //Insert Record
                        transaction.Execute(@"INSERT INTO MenuModel (SettingKey, Key, Title, Target, Icon, SequenceNumber, IsActive, GroupKey, ItemLocation, TitleFontSize, TitleColor,
                                                IsMaster, ShowOnlyIcon, PhotoOfUser, ProfileName, CreatedOn, LastModifiedOn) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, 
                                                ?, ?, ?, ?)", 
                            menu.SettingKey, menu.Key, menu.Title, menu.Target, menu.Icon, menu.SequenceNumber, menu.IsActive, menu.GroupKey, (int)menu.ItemLocation, menu.TitleFontSize, menu.TitleColor,
                            menu.IsMaster, menu.ShowOnlyIcon, menu.PhotoOfUser, menu.ProfileName, menuData.LastModifiedOn, menuData.LastModifiedOn);
                    }
                    else
                    {
                        //Update Record
                        transaction.Execute(@"UPDATE MenuModel SET Key = ?, Title = ?, Target = ?, Icon = ?, SequenceNumber = ?, IsActive = ?, GroupKey = ?, ItemLocation = ?, 
                                                TitleFontSize = ?, TitleColor = ?, IsMaster = ?, ShowOnlyIcon = ?, PhotoOfUser = ?, ProfileName = ?, LastModifiedOn = ? WHERE SettingKey = ? ",
                            menu.Key, menu.Title, menu.Target, menu.Icon, menu.SequenceNumber, menu.IsActive, menu.GroupKey, (int)menu.ItemLocation, menu.TitleFontSize, menu.TitleColor, menu.IsMaster, menu.ShowOnlyIcon,
                            menu.PhotoOfUser, menu.ProfileName, menuData.LastModifiedOn, menu.SettingKey);
                    }
                }
            });
        }

        /// <summary>
        /// Gets the menu data asynchronous.
        /// </summary>
        /// <param name="menuData">The menu data.</param>
        /// <param name="key">The key.</param>
        /// <param name="userName">Name of the user -- Logged in user name</param>
        /// <param name="location">The location.</param>
        /// <param name="recordCount">The record count.</param>
        /// <param name="hierarchyLevel">The hierarchy level.</param>
        /// <returns></returns>
        public async Task GetMenuDataAsync(MenuDTO menuData, string key, string userName = null, MenuActionLocation location = MenuActionLocation.Floating, int recordCount = -1, HierarchyLevel hierarchyLevel = HierarchyLevel.Level1)
        {
            string query = null;
            object[] parameters = null;

            // Every branch starts with the same LEFT JOIN. UserModel columns attach only to rows
            // whose Target is the user profile page, and only for a non-deleted patient with the
            // given user name; other rows keep null photo and name.
            switch (location)
            {
                case MenuActionLocation.Floating:

                    // Floating returns the active children of the group named by key, in sequence
                    // order, and skips items with SequenceNumber 0 or below.
                    query = "SELECT A.*, U.UserPhoto AS PhotoOfUser, U.UserFullName AS ProfileName FROM MenuModel A " +
                            $"LEFT JOIN UserModel U ON A.Target = '{Pages.UserProfilePage}' AND U.UserName = ? AND U.UserType = '{UserType.Patient}' AND U.IsDeleted <> 1 " +
                            $"WHERE A.GroupKey = ? AND A.SequenceNumber > 0 AND A.IsActive = 1 ORDER BY A.SequenceNumber ASC";
                    // Placeholders bind in order: the user name for the join, then the key. Nulls
                    // become empty strings, so a missing user name matches only users stored with
                    // an empty name.
                    parameters = new object[] { userName ?? string.Empty, key ?? string.Empty };

                    break;

                case MenuActionLocation.TopRight:

                    // TopRight combines two result sets: the item whose SettingKey is key, then
                    // its children (B.GroupKey = A.Key) that have ItemLocation 1 and
                    // SequenceNumber 1 or 2. There is no ORDER BY over the combined rows.
                    query = "SELECT A.*, U.UserPhoto AS PhotoOfUser, U.UserFullName AS ProfileName FROM MenuModel A " +
                            $"LEFT JOIN UserModel U ON A.Target = '{Pages.UserProfilePage}' AND U.UserName = ? AND U.UserType = '{UserType.Patient}' AND U.IsDeleted <> 1 " +
                            $"WHERE A.SettingKey = ? AND A.SequenceNumber > 0 AND A.IsActive = 1 AND (A.Target <> '' OR A.Target <> null) UNION ALL " +
                            $"SELECT B.*, U.UserPhoto AS PhotoOfUser, U.UserFullName AS ProfileName FROM MenuModel A, MenuModel B LEFT JOIN UserModel U ON B.Target = '{Pages.UserProfilePage}' AND U.UserName = ? AND U.UserType = '{UserType.Patient}' AND U.IsDeleted <> 1 " +
                            $"WHERE A.SettingKey = ? AND A.SequenceNumber > 0 AND A.IsActive = 1 AND A.Key = B.GroupKey AND B.ItemLocation = 1 AND B.IsActive = 1 AND B.SequenceNumber IN (1,2)";
                    // Each half of the UNION has its own user-name and key placeholders, so the
                    // pair is bound twice in that order.
                    parameters = new object[] { userName ?? string.Empty, key ?? string.Empty, userName ?? string.Empty, key ?? string.Empty };
                    break;
                default:

                    // Here recordCount only chooses the filter column. With -1 the query reads the
                    // children of group key; with any other value it reads the item whose
                    // SettingKey is key. It does not limit the number of rows returned.
                    if (recordCount == -1)
                        query = $"SELECT A.*, U.UserPhoto AS PhotoOfUser, U.UserFullName AS ProfileName FROM MenuModel A " +
                            $"LEFT JOIN UserModel U ON A.Target = '{Pages.UserProfilePage}' AND U.UserName = ? AND U.UserType = '{UserType.Patient}' AND U.IsDeleted <> 1 " +
                            $"WHERE A.GroupKey = ? AND A.ItemLocation = {(int)location} AND A.SequenceNumber > 0 AND A.IsActive = 1 ORDER BY A.SequenceNumber ASC";
                    else
                        query = $"SELECT A.*, U.UserPhoto AS PhotoOfUser, U.UserFullName AS ProfileName FROM MenuModel A " +
                            $"LEFT JOIN UserModel U ON A.Target = '{Pages.UserProfilePage}' AND U.UserName = ? AND U.UserType = '{UserType.Patient}' AND U.IsDeleted <> 1 " +
                            $"WHERE A.SettingKey = ? AND A.ItemLocation = {(int)location} AND A.SequenceNumber > 0 AND A.IsActive = 1 ORDER BY A.SequenceNumber ASC";
                    parameters = new object[] { userName ?? string.Empty, key ?? string.Empty };

                    break;
            }

            menuData.MenuItems = await DataBaseConnection.SqlConnection.QueryAsync<MenuModel>(query, parameters);

            //Hierarchy Level starts from 0 - 3
            hierarchyLevel -= 1;
            // Each decrement uses up one tier, and nesting continues while the remainder is above
            // zero. With an underlying value of 3, the 2 left here loads children, the 1 inside
            // GetNestedData loads grandchildren, and 0 stops. The value is therefore the number of
            // tiers returned, and 1 returns the top tier only.
            if (menuData.MenuItems?.Count > 0 && hierarchyLevel > 0)
            {
                foreach (MenuModel item in menuData.MenuItems)
                {
                    // A fresh list replaces any children the item already had; GetNestedData fills
                    // this same list in place.
                    item.MenuItems = new List<MenuModel>();
                    // Children are fetched one parent at a time, each awaited before the next, so
                    // n items at one tier cost n queries for the tier below.
                    await GetNestedData(item.MenuItems, location, item.Key, hierarchyLevel, userName);
                }
            }
        }

        /// <summary>
        /// Gets all menus count.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <returns></returns>
        private int GetAllMenusCount(SQLite.SQLiteConnection transaction)
        {
            // Counts through the connection it is given, so on a transaction connection the count
            // includes that transaction's uncommitted changes.
            return transaction.Table<MenuModel>().Count();
        }

        /// <summary>
        /// Gets the nested data.
        /// </summary>
        /// <param name="menuData">The menu data.</param>
        /// <param name="location">The location.</param>
        /// <param name="key">The key.</param>
        /// <param name="hierarchyLevel">The hierarchy level.</param>
        /// <param name="userName">Name of the user.</param>
        /// <returns></returns>
        private async Task GetNestedData(List<MenuModel> menuData, MenuActionLocation location, string key, HierarchyLevel hierarchyLevel, string userName)
        {
            // Nested tiers always filter on GroupKey and ItemLocation, whichever branch loaded the
            // top tier. Children under Floating or TopRight come back only if they carry that
            // location's integer value.
            string query = $"SELECT A.*, U.UserPhoto AS PhotoOfUser, U.UserFullName AS ProfileName FROM MenuModel A " +
                            $"LEFT JOIN UserModel U ON A.Target = '{Pages.UserProfilePage}' AND U.UserName = ? AND U.UserType = '{UserType.Patient}' AND U.IsDeleted <> 1 " +
                            $"WHERE A.GroupKey = ? AND A.ItemLocation = {(int)location} AND A.SequenceNumber > 0 AND A.IsActive = 1 ORDER BY A.SequenceNumber ASC";

            // Rows are appended rather than assigned, because menuData is the parent's own
            // MenuItems list, created by the caller.
            menuData.AddRange(await DataBaseConnection.SqlConnection.QueryAsync<MenuModel>(query, userName ?? string.Empty, key ?? string.Empty));

            hierarchyLevel -= 1;
            if (menuData?.Count > 0 && hierarchyLevel > 0)
            {
                foreach (MenuModel item in menuData)
                {
                    item.MenuItems = new List<MenuModel>();
                    await GetNestedData(item.MenuItems, location, item.Key, hierarchyLevel, userName);
                }
            }
        }
    }
}
