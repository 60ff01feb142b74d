/*
 * Contract for moving data from and to the server for a DataSyncFor value, with each direction
 * reporting through a BaseDTO result and using a caller-supplied HttpClient and cancellation
 * token, plus listing the DataSyncFor values registered for master data.
 */
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TalmeDor.UK.BusinessLogic
{
    public interface ISyncManager
    {
        Task SyncDataFromServerAsync(BaseDTO result, DataSyncFor syncFor, DateTimeOffset lastSyncDateTime, DateTimeOffset newSyncDateTime, HttpClient httpClient, CancellationToken cancellationToken);
        Task SyncDataToServerAsync(BaseDTO result, DataSyncFor syncFor, HttpClient httpClient, CancellationToken cancellationToken);
        Task<List<DataSyncFor>> RegisterMasterDataSyncForEnums();
    }
}
