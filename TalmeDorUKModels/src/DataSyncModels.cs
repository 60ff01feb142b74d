using System;
using System.Collections.Generic;
using SQLite;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// Sync watermarks and status of one kind of data; one row per DataSyncFor.
    /// </summary>
    public class DataSyncModel : BaseDTO
    {
        /// <summary>
        /// Data the row is for.
        /// </summary>
        [PrimaryKey]
        public DataSyncFor SyncFor { get; set; }

        /// <summary>
        /// Time up to which data was last received from the server.
        /// </summary>
        public DateTimeOffset SyncFromServerDateTime { get; set; }

        /// <summary>
        /// Time up to which data was last sent to the server.
        /// </summary>
        public DateTimeOffset SyncToServerDateTime { get; set; }

        /// <summary>
        /// Status of the last send to the server.
        /// </summary>
        public SyncStatus SyncToStatus { get; set; }

        /// <summary>
        /// When the last send to the server started.
        /// </summary>
        public DateTimeOffset SyncToStartedDateTime { get; set; }
    }

    /// <summary>
    /// A list of sync records.
    /// </summary>
    public class DataSyncDTO : BaseDTO
    {
        /// <summary>
        /// The sync records.
        /// </summary>
        public List<DataSyncModel> DataSyncForRecords { get; set; }
    }
}
