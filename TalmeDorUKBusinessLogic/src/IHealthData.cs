/*
 * Contract for asking user permission for observation types and reading device health data of one
 * type from a start date.
 */
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Threading.Tasks;

namespace TalmeDor.UK.BusinessLogic
{
    public interface IHealthData
    {
        Task<bool> AskUserPermissionAsync(params ObservationType[] observationTypes);
        Task<int> GetDeviceHealthDataAsync(DataSyncFor syncFor, ObservationType observationType, DateTime startDate, DateTimeOffset newSyncDateTime);
    }
}
