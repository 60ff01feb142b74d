/*
 * Keeps hidden-menu data in HiddenMenuDatabase and answers which dashboard views and menu entries
 * are hidden. The sync method fills a HiddenMenuUIDTO from DataStub rather than from an HTTP call
 * and saves it together with lastSyncedDate. The three check methods each open a
 * HiddenMenuDatabase in a using block, so it is disposed after the check, and let it mark the DTO
 * that was passed in. Exceptions are logged and turned into ErrorCode Error on the DTO instead of
 * propagating.
 */
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TalmeDor.UK.BusinessLogic
{
    public class HiddenMenuService : BaseService
    {
        private const string _FILE_NAME = "HiddenMenuService";

        #region HIDDEN MENU
        /// <summary>
        /// Reports on returnResult in the same way as the file sync: the saved list's ErrorCode and
        /// count on success, and Error on any exception.
        /// </summary>
        internal async Task SyncHiddenMenuDataFromServiceAsync(BaseDTO returnResult, HttpClient httpClient, DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            try
            {
                HiddenMenuUIDTO hiddenMenuData = new HiddenMenuUIDTO();

                await new DataStub().GetHiddenMenuData(hiddenMenuData);

                // An empty or missing list saves nothing and leaves returnResult's ErrorCode and
                // RecordCount as the caller set them.
                if (hiddenMenuData.HiddenMenuItems?.Count > Constants.ZERO)
                {
                    await new HiddenMenuDatabase().SaveHiddenMenuListAsync(hiddenMenuData, lastSyncedDate);
                    // The error code is read after the save, so it reflects whatever the stub and
                    // the database left on hiddenMenuData.
                    returnResult.ErrorCode = hiddenMenuData.ErrorCode;
                    returnResult.RecordCount = hiddenMenuData.HiddenMenuItems.Count;
                }
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = Utilities.Enums.ErrorCodes.Error;
                LogErrors(_FILE_NAME + ".SyncHiddenMenuDataFromServiceAsync()", ex);
            }
        }
        #endregion
        #region DASHBOARD HIDDEN MENU
        public async Task CheckForDashboardHiddenView(DashboardSettingsDTO dashboardSettingData)
        {
            try
            {
                using (HiddenMenuDatabase hiddenMenuDB = new HiddenMenuDatabase())
                {
                    // The database call writes its result into dashboardSettingData; this layer
                    // adds only disposal and error handling.
                    await hiddenMenuDB.CheckForDashboardHiddenView(dashboardSettingData);
                }
            }
            catch (Exception ex)
            {
                // Any failure marks the dashboard settings with Error; the log entry uses the
                // sync method's name.
                dashboardSettingData.ErrorCode = Utilities.Enums.ErrorCodes.Error;
                LogErrors(_FILE_NAME + ".SyncHiddenMenuDataFromServiceAsync()", ex);
            }
        }
        #endregion
        #region CHECK HIDDEN MENU
        public async Task CheckForHiddenMenus(MenuDTO menuData)
        {
            try
            {
                using (HiddenMenuDatabase hiddenMenuDB = new HiddenMenuDatabase())
                {
                    await hiddenMenuDB.CheckForHiddenMenus(menuData);
                }
            }
            catch (Exception ex)
            {
                // On failure the menu data gets Error, so callers should check ErrorCode
                // before trusting the hidden flags.
                menuData.ErrorCode = Utilities.Enums.ErrorCodes.Error;
                LogErrors(_FILE_NAME + ".SyncHiddenMenuDataFromServiceAsync()", ex);
            }
        }
        #endregion
        #region MoreOption SHOW HIDE
        public async Task CheckForMoreOptinHiddenMenus(MenuDTO menuData)
        {
            try
            {
                using (HiddenMenuDatabase hiddenMenuDB = new HiddenMenuDatabase())
                {
                    // Same pattern as CheckForHiddenMenus, but the database call is
                    // CheckForMoreOptionHiddenMenus.
                    await hiddenMenuDB.CheckForMoreOptionHiddenMenus(menuData);
                }
            }
            catch (Exception ex)
            {
                // This log entry also carries the sync method's name.
                menuData.ErrorCode = Utilities.Enums.ErrorCodes.Error;
                LogErrors(_FILE_NAME + ".SyncHiddenMenuDataFromServiceAsync()", ex);
            }
        }
        #endregion
    }
}
