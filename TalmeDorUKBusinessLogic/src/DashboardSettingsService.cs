/*
 * Loads dashboard settings into the supplied DTO and reports the outcome through its error code
 * and description instead of throwing. The settings query and the common page resources run
 * concurrently, then hidden views are checked against the loaded data.
 */
using System;
using System.Threading.Tasks;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.BusinessLogic
{
    public class DashboardSettingsService : BaseService
    {
        private const string _FILE_NAME = "DashboardSettingsService";
        public async Task GetDashboardSettingsAsync(DashboardSettingsDTO dashboardSettingData, string groupKey)
        {
            try
            {
                //Get PageNames and Resource data for displaying error messages
                var task1 = GetPageResources(true, new string[] { "CommonGroup" });
                var task2 = new DashboardSettingsDatabase().GetDashboardSettingsAsync(dashboardSettingData, groupKey);
                // Both loads must finish before the DTO is inspected, and a failure in either
                // reaches the catch below.
                await Task.WhenAll(task1, task2).ConfigureAwait(false);
                HiddenMenuService objService = new HiddenMenuService();
                await objService.CheckForDashboardHiddenView(dashboardSettingData);
                // A null list makes this comparison false, so null and empty both take the no-data
                // branch, which leaves ErrorCode unchanged.
                if (dashboardSettingData.DashboardSettings?.Count > 0)
                {
                    dashboardSettingData.ErrorCode = ErrorCodes.NoError;
                }
                else
                {
                    dashboardSettingData.ErrorDescription = GetErrorDescription("NoDataFound");
                }
            }
            catch (Exception ex)
            {
                dashboardSettingData.ErrorCode = ErrorCodes.Error;
                // The description key is the enum member's name, here "Error".
                dashboardSettingData.ErrorDescription = GetErrorDescription(dashboardSettingData.ErrorCode.ToString());
                LogErrors("DashboardSettingsService.GetDashboardSettingsAsync()", ex);
            }
        }
    }
}
