// Stand-in of Plugin.BLE's abstractions (the library is not served and the devices are hardware):
// the interfaces, enums, event args and exceptions that CYVIVAN.DeviceManager uses, called members only.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions
{
    /// <summary>
    /// Plugin.BLE also has a Limited state, which this stub leaves out.
    /// </summary>
    public enum DeviceState { Disconnected, Connecting, Connected }

    /// <summary>
    /// Plugin.BLE defines many more record types, but only manufacturer data is kept here.
    /// </summary>
    public enum AdvertisementRecordType { ManufacturerSpecificData = 0xFF }

    public class AdvertisementRecord
    {
        public AdvertisementRecord(AdvertisementRecordType type, byte[] data) { Type = type; Data = data; }
        public AdvertisementRecordType Type { get; }
        public byte[] Data { get; }
    }

    public struct ConnectParameters
    {
        /// <summary>The stand-in connects at once, so neither choice changes anything.</summary>
        public ConnectParameters(bool autoConnect = false, bool forceBleTransport = false) { }
    }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    /// <summary>
    /// Plugin.BLE also has Unavailable, TurningOn and TurningOff, which this stub cannot report.
    /// </summary>
    public enum BluetoothState { Unknown, Unauthorized, On, Off }

    public interface IBluetoothLE
    {
        BluetoothState State { get; }
        IAdapter Adapter { get; }
    }

    public interface IAdapter
    {
        event EventHandler<DeviceEventArgs> DeviceDiscovered;
        event EventHandler<DeviceEventArgs> DeviceConnected;
        event EventHandler<DeviceEventArgs> DeviceDisconnected;
        event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        event EventHandler<DeviceEventArgs> DeviceAutoConnected;
        int ScanTimeout { get; set; }
        IReadOnlyList<IDevice> ConnectedDevices { get; }
        Task StartScanningForDevicesAsync(CancellationToken cancellationToken = default);
        Task StopScanningForDevicesAsync();
        Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default);
        Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default);
        Task DisconnectDeviceAsync(IDevice device);
        void TurnOn();
        void UnpairDevice(string address);
    }

    public interface IDevice
    {
        Guid Id { get; }
        string Name { get; }
        int Rssi { get; }
        object NativeDevice { get; }
        DeviceState State { get; }
        IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; }
        Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default);
        Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default);
    }

    public interface IService
    {
        Guid Id { get; }
        Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync();
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }

    public interface ICharacteristic
    {
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;
        Guid Id { get; }
        string Uuid { get; }
        string Name { get; }
        byte[] Value { get; }
        string StringValue { get; }
        bool CanUpdate { get; }
        Task<byte[]> ReadAsync(CancellationToken cancellationToken = default);
        Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default);
        Task StartUpdatesAsync(CancellationToken cancellationToken = default);
        Task StopUpdatesAsync(CancellationToken cancellationToken = default);
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    using Plugin.BLE.Abstractions.Contracts;

    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }

    /// <summary>
    /// Plugin.BLE's version also carries an ErrorMessage, which this stub lacks.
    /// </summary>
    public class DeviceErrorEventArgs : DeviceEventArgs
    {
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic) { Characteristic = characteristic; }
        public ICharacteristic Characteristic { get; set; }
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class DeviceConnectionException : Exception
    {
        /// <summary>
        /// The name and id go only into Message here, while Plugin.BLE also keeps them as DeviceId
        /// and DeviceName properties.
        /// </summary>
        public DeviceConnectionException(Guid deviceId, string deviceName, string message) : base($"{message}: {deviceName} {deviceId}") { }
    }
}
