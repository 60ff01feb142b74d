using System;
using CYVIVAN.DeviceManager.Models;

namespace CYVIVAN.DeviceManager
{
    /// <summary>
    /// Base device manager for all devices
    /// </summary>
    public interface IBaseDeviceManager
    {
        /// <summary>
        /// Identifies which device the operations below act on.
        /// </summary>
        Guid DeviceUUID { get; set; }

        bool IsDeviceConnected { get; }

        /// <summary>
        /// Connect to device
        /// </summary>
        System.Threading.Tasks.Task ConnectToDeviceAsync(System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Disconnect from device
        /// </summary>
        System.Threading.Tasks.Task DisconnectFromDeviceAsync();

        System.Threading.Tasks.Task<BaseDTO> GetSerialNumberAsync();

        System.Threading.Tasks.Task<BaseDTO> GetDeviceDateTimeAsync(System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<BaseDTO> SetDeviceDateTimeAsync(DateTimeOffset dateTime);

        System.Threading.Tasks.Task<BaseDTO> SyncDeviceDateTimeAsync();

        /// <summary>
        ///     Get Observations from Device based on Query-Type and Query-Filter (Time or Sequence)
        /// </summary>
        /// <param name="lastReadingSequenceNo"> Sequence number of the last reading</param>
        /// <param name="noOfRecords"> Number of records to be read</param>
        /// <param name="observationType"> Glucose/Weight/HeartRate/Steps</param>
        System.Threading.Tasks.Task<DeviceObservationDTO> GetObservationsFromDeviceAsync(long lastReadingSequenceNo, int noOfRecords = -1, ObservationType observationType = ObservationType.All);

        /// <summary>
        /// Filters by sequence number and by the time of the last reading, as an alternative to the
        /// record-count overload.
        /// </summary>
        System.Threading.Tasks.Task<DeviceObservationDTO> GetObservationsFromDeviceAsync(long lastReadingSequenceNo, DateTimeOffset lastReadingDataTime, ObservationType observationType = ObservationType.All);

        /// <summary>
        /// Progress through an update is described by the FirmwareStatus values.
        /// </summary>
        System.Threading.Tasks.Task<BaseDTO> UpdateDeviceFirmware();
    }

    public enum ObservationType
    {
        All,
        Glucose,
        HeartRate,
        Steps,
        Multiple,
        Weight
    }

    /// <summary>
    /// Failed and Complete are end states; the rest mark steps of an update.
    /// </summary>
    public enum FirmwareStatus
    {
        Idle,
        Init,
        Updating,
        Verifying,
        Rebooting,
        Complete,
        Failed
    }
}
