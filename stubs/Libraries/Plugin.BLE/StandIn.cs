// Stand-in of Plugin.BLE's CrossBluetoothLE and of the phone's Bluetooth adapter (the library is not
// served and the devices are hardware). The adapter finds only the devices the caller puts in
// StandInAdapter.Devices, each described by name, id, services and characteristics, with what each
// characteristic answers on read and notifies after a write, so a device manager's own code runs
// its whole protocol on them. Notifications are raised at once, in order, on the thread that writes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current { get; } = new StandInBluetoothLE();
    }

    /// <summary>The phone's Bluetooth; State is On until the caller sets it otherwise.</summary>
    public class StandInBluetoothLE : IBluetoothLE
    {
        public StandInBluetoothLE() { Adapter = new StandInAdapter(this); }
        public BluetoothState State { get; set; } = BluetoothState.On;
        public IAdapter Adapter { get; }
    }

    public class StandInAdapter : IAdapter
    {
        readonly StandInBluetoothLE _bluetooth;
        CancellationTokenSource _scan;

        public StandInAdapter(StandInBluetoothLE bluetooth) { _bluetooth = bluetooth; }

        /// <summary>The devices in range: only these are discovered and can be connected.</summary>
        public List<StandInDevice> Devices { get; } = new List<StandInDevice>();

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public event EventHandler<DeviceEventArgs> DeviceAutoConnected;

        public int ScanTimeout { get; set; } = 10000;

        public IReadOnlyList<IDevice> ConnectedDevices => Devices.Where(d => d.State == DeviceState.Connected).ToList<IDevice>();

        /// <summary>Reports each advertising (not connected) device, then runs until ScanTimeout or a stop.</summary>
        public async Task StartScanningForDevicesAsync(CancellationToken cancellationToken = default)
        {
            _scan = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            if (_bluetooth.State == BluetoothState.On)
            {
                // Every advertising device is reported at once, before the wait, whereas the real
                // adapter reports devices as their advertisements arrive during the scan. With
                // Bluetooth off nothing is found, but the call still waits out ScanTimeout.
                foreach (var device in Devices.Where(d => d.State != DeviceState.Connected).ToList())
                {
                    DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
                }
            }
            try { await Task.Delay(ScanTimeout, _scan.Token); } catch (TaskCanceledException) { }
        }

        public Task StopScanningForDevicesAsync()
        {
            _scan?.Cancel();
            return Task.CompletedTask;
        }

        public Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            var known = device as StandInDevice;
            if (known == null || !Devices.Contains(known) || _bluetooth.State != BluetoothState.On)
            {
                return Task.FromException(new DeviceConnectionException(device?.Id ?? Guid.Empty, device?.Name, "Device is not in range"));
            }
            if (known.State != DeviceState.Connected)
            {
                known.State = DeviceState.Connected;
                DeviceConnected?.Invoke(this, new DeviceEventArgs { Device = known });
            }
            return Task.CompletedTask;
        }

        public async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            var device = Devices.FirstOrDefault(d => d.Id == deviceGuid);
            if (device == null)
            {
                throw new DeviceConnectionException(deviceGuid, null, "Device is not in range");
            }
            await ConnectToDeviceAsync(device, connectParameters, cancellationToken);
            return device;
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            Disconnect(device as StandInDevice);
            return Task.CompletedTask;
        }

        public void TurnOn() { _bluetooth.State = BluetoothState.On; }

        /// <summary>The stand-in keeps no bonds, so there is nothing to remove.</summary>
        public void UnpairDevice(string address) { }

        /// <summary>Ends the link, whether the phone or the device drops it.</summary>
        internal void Disconnect(StandInDevice device)
        {
            if (device == null || device.State == DeviceState.Disconnected)
            {
                return;
            }
            device.State = DeviceState.Disconnected;
            foreach (var characteristic in device.Services.SelectMany(s => s.Characteristics))
            {
                characteristic.IsUpdating = false;
            }
            DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = device });
        }
    }

    public class StandInDevice : IDevice
    {
        volatile DeviceState _state;

        public StandInDevice(string name, Guid id, params StandInService[] services)
        {
            Name = name;
            Id = id;
            Services = services;
            foreach (var characteristic in services.SelectMany(s => s.Characteristics))
            {
                characteristic.Device = this;
            }
        }

        public Guid Id { get; }
        public string Name { get; }
        public int Rssi { get; set; } = -60;
        public object NativeDevice => Id;
        public DeviceState State { get => _state; internal set => _state = value; }
        public IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; set; } = new List<AdvertisementRecord>();
        public IReadOnlyList<StandInService> Services { get; }

        public Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default)
        {
            return State == DeviceState.Connected ? Task.FromResult<IReadOnlyList<IService>>(Services.ToList<IService>()) : Task.FromException<IReadOnlyList<IService>>(StandInCharacteristic.NotConnected());
        }

        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default)
        {
            return State == DeviceState.Connected ? Task.FromResult<IService>(Services.FirstOrDefault(s => s.Id == id)) : Task.FromException<IService>(StandInCharacteristic.NotConnected());
        }
    }

    public class StandInService : IService
    {
        public StandInService(string id, params StandInCharacteristic[] characteristics)
        {
            Id = Guid.Parse(id);
            Characteristics = characteristics;
        }

        public Guid Id { get; }
        public IReadOnlyList<StandInCharacteristic> Characteristics { get; }

        public Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync() => Task.FromResult<IReadOnlyList<ICharacteristic>>(Characteristics.ToList<ICharacteristic>());

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id) => Task.FromResult<ICharacteristic>(Characteristics.FirstOrDefault(c => c.Id == id));
    }

    public class StandInCharacteristic : ICharacteristic
    {
        readonly List<(byte[] Written, (StandInCharacteristic Target, byte[] Value)[] Notifications, bool Disconnect)> _replies = new List<(byte[], (StandInCharacteristic, byte[])[], bool)>();

        /// <param name="value">What a read answers until something is written or notified.</param>
        /// <param name="canUpdate">Whether the characteristic notifies.</param>
        public StandInCharacteristic(string id, byte[] value = null, bool canUpdate = true)
        {
            Id = Guid.Parse(id);
            Value = value;
            CanUpdate = canUpdate;
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public Guid Id { get; }
        public string Uuid => Id.ToString();
        public string Name => Uuid;
        public byte[] Value { get; private set; }
        public string StringValue => Value == null ? null : Encoding.UTF8.GetString(Value);
        public bool CanUpdate { get; }
        public bool IsUpdating { get; internal set; }
        public StandInDevice Device { get; internal set; }

        /// <summary>
        /// When bytes starting with <paramref name="written"/> (empty: any bytes) are written, the device
        /// notifies each value on its characteristic, in order. The first matching reply is used.
        /// </summary>
        public StandInCharacteristic OnWrite(byte[] written, params (StandInCharacteristic Target, byte[] Value)[] notifications)
        {
            _replies.Add((written, notifications, false));
            return this;
        }

        /// <summary>As OnWrite, then the device ends the link.</summary>
        public StandInCharacteristic OnWriteThenDisconnect(byte[] written, params (StandInCharacteristic Target, byte[] Value)[] notifications)
        {
            _replies.Add((written, notifications, true));
            return this;
        }

        public Task<byte[]> ReadAsync(CancellationToken cancellationToken = default)
        {
            // A read returns the stored Value without asking the device: the last bytes written,
            // notified or given to the constructor.
            return IsConnected ? Task.FromResult(Value) : Task.FromException<byte[]>(NotConnected());
        }

        public Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            if (!IsConnected)
            {
                return Task.FromException<bool>(NotConnected());
            }
            Value = data;
            // The first registered reply whose Written is a prefix of data wins. With replies for
            // {0x01} and then {} registered, writing {0x01,0x02} takes the first and {0x03} the
            // second. With no match, nothing is notified and the link stays up.
            var reply = _replies.FirstOrDefault(r => data.Take(r.Written.Length).SequenceEqual(r.Written));
            if (reply.Notifications != null)
            {
                foreach (var notification in reply.Notifications)
                {
                    notification.Target.Notify(notification.Value);
                }
                if (reply.Disconnect)
                {
                    ((StandInAdapter)CrossBluetoothLE.Current.Adapter).Disconnect(Device);
                }
            }
            return Task.FromResult(true);
        }

        public Task StartUpdatesAsync(CancellationToken cancellationToken = default)
        {
            if (!IsConnected || !CanUpdate)
            {
                return Task.FromException(IsConnected ? new InvalidOperationException("Characteristic does not support update") : NotConnected());
            }
            IsUpdating = true;
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync(CancellationToken cancellationToken = default)
        {
            IsUpdating = false;
            return Task.CompletedTask;
        }

        /// <summary>The device sends a new value; subscribers hear it only while updates are on.</summary>
        public void Notify(byte[] value)
        {
            Value = value;
            // Value changes even while updates are off, so a later ReadAsync sees a notified value
            // that no subscriber heard.
            if (IsUpdating && IsConnected)
            {
                ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
            }
        }

        bool IsConnected => Device?.State == DeviceState.Connected;

        internal static Exception NotConnected() => new InvalidOperationException("Device is not connected");
    }
}
