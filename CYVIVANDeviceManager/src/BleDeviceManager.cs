/*
 * Manages one BLE peripheral, identified by its Guid, on top of the shared Plugin.BLE adapter. It
 * scans by advertised name, connects within time limits, looks up services and characteristics,
 * and reads or writes them, reporting most outcomes as DeviceErrorCodes inside DTOs. Most
 * operations get a connected device through EstablishConnectionAsync or GetBleDeviceAsync, then
 * pass each library task through HandleAwaitableTask, which races it against a timer. The
 * DeviceUUID and BleDevice setters keep the two in step, and _autoConnectDeviceUUID records a
 * pending reconnect that the adapter event handlers, the iOS retry loop and ConnectToDeviceAsync
 * read and clear.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE;
using System.Collections.Generic;
using Plugin.BLE.Abstractions.Exceptions;
using CYVIVAN.DeviceManager.Models;
namespace CYVIVAN.DeviceManager
{
    /// <summary>
    /// Every instance subscribes to events on the process-wide CrossBluetoothLE.Current adapter, so
    /// it stays referenced by the adapter until Dispose runs.
    /// </summary>
    public class BleDeviceManager : IBaseDeviceManager, IDisposable
    {

        /// <summary>
        /// Id of a device whose reconnect is pending after a connection loss; Guid.Empty means no
        /// reconnect is pending. Adapter_DeviceConnectionLost sets it, and the auto-connect paths
        /// and ConnectToDeviceAsync clear it.
        /// </summary>
        private Guid _autoConnectDeviceUUID = Guid.Empty;

        protected System.Threading.Tasks.TaskCompletionSource<bool> _readingTaskCompletion;
        protected System.Threading.CancellationTokenSource _readingTaskCancellationSource;
        /// <summary>
        /// True while GetDataFromDeviceAsync is working; each of its early returns resets it, as
        /// does its normal end and GetSerialNumberAsync's catch block.
        /// </summary>
        protected bool _isReading;
        /// <summary>
        /// Cleared together with _isReading at the end of each GetDataFromDeviceAsync call.
        /// </summary>
        protected bool _readingStarted;

        private Guid _deviceUUID;
        private Plugin.BLE.Abstractions.Contracts.IDevice _bleDevice;

        public Guid DeviceUUID
        {
            get { return _deviceUUID; }
            // Changing the id away from the held device drops that device. Trace: a device with id
            // A is held and DeviceUUID is set to B, so BleDevice = null runs, that setter sets the
            // id to Empty, and then this setter stores B, leaving no device and id B.
            set
            {
                // Setting the same id as the held device, or any id while no device is held, only
                // stores the value.
                if (_bleDevice != null && !_bleDevice.Id.Equals(value))
                { 
                    BleDevice = null;
                }

                _deviceUUID = value;
            }
        }

        public Plugin.BLE.Abstractions.Contracts.IDevice BleDevice
        {
            get { return _bleDevice; }
            // Replacing a device with one of a different Id, or with null, first runs ResetFlags
            // and starts a disconnect of the old device. Setting the same Id again skips both.
            set
            {
                if (_bleDevice != null && !_bleDevice.Id.Equals(value?.Id))
                {
                    ResetFlags();
                    DisconnectFromDeviceAsync();
                }

                _bleDevice = value;
                if(value != null)
                {
                    // Here _bleDevice already equals value, so the DeviceUUID setter finds
                    // matching Ids and does not call back into this setter.
                    DeviceUUID = value.Id;
                }
                else
                {
                    DeviceUUID = Guid.Empty;
                }
            }
        }

        public bool IsDeviceConnected
        {
            get
            {
                // A null device gives null, which does not equal Connected, so the result is
                // false.
                return BleDevice?.State== Plugin.BLE.Abstractions.DeviceState.Connected;
            }
        }

        /// <summary>
        /// Flag for auto connect when a device is disconnected
        /// </summary>
        public bool AutoConnect { get; set; } = false;

        /// <summary>
        /// Scan timeout in milliseconds
        /// </summary>
        public int ScanTimeout { get; set; } = 5000;


        /// <summary>
        /// Read timeout in milliseconds
        /// </summary>
        public int ReadTimeout { get; set; } = 10000; 


        /// <summary>
        /// Connection timeout in milliseconds
        /// </summary>
        public int ConnectionTimeout { get; set; } = 5000;

        /// <summary>
        /// The handlers attached here hold a reference to this instance until Dispose removes them.
        /// </summary>
        public BleDeviceManager()
        {
            CrossBluetoothLE.Current.Adapter.DeviceDisconnected += Adapter_DeviceDisconnected;

            CrossBluetoothLE.Current.Adapter.DeviceConnectionLost += Adapter_DeviceConnectionLost;

            CrossBluetoothLE.Current.Adapter.DeviceConnected += Adapter_DeviceConnected;

            CrossBluetoothLE.Current.Adapter.DeviceAutoConnected += Adapter_DeviceAutoConnected;
        }

        /// <summary>
        /// DeviceUUID is set while no device is held, so its setter only stores the id. The device
        /// itself is found later by GetBleDeviceAsync or EstablishConnectionAsync.
        /// </summary>
        public BleDeviceManager(Guid deviceUUID, int scanTimeOut, int readTimeOut) : this()
        {
            DeviceUUID = deviceUUID;
            ScanTimeout = scanTimeOut;
            ReadTimeout = readTimeOut;
        }

        public async Task<bool> HasBluetoothPermissionAsync()
        {
            // An Unknown state gets one 300 ms wait and is then read again.
            if (CrossBluetoothLE.Current.State == Plugin.BLE.Abstractions.Contracts.BluetoothState.Unknown)
            {
                await Task.Delay(300);
            }

            // Only Unauthorized counts as no permission, so Off, Unknown or any other state still
            // returns true.
            return !(CrossBluetoothLE.Current.State == Plugin.BLE.Abstractions.Contracts.BluetoothState.Unauthorized);
        }

        public bool TurnOnMobileBluetooth()
        {
            // TurnOn is only requested when the state is not On; the result is whatever state the
            // adapter reports right after that call.
            if (!(CrossBluetoothLE.Current.State == Plugin.BLE.Abstractions.Contracts.BluetoothState.On))
            {
                CrossBluetoothLE.Current.Adapter.TurnOn();
            } 

            return CrossBluetoothLE.Current.State == Plugin.BLE.Abstractions.Contracts.BluetoothState.On;
        }

        public virtual Task<BaseDTO> GetBatteryInfoAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads the device clock and converts the raw bytes with
        /// Conversions.TimeByteToDateTimeOffset. Failures are reported in the returned DTO rather
        /// than thrown.
        /// </summary>
        public virtual async Task<BaseDTO> GetDeviceDateTimeAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var result = new BaseDTO { ErrorCode = DeviceErrorCodes.NoError };

            try
            {
                // Leaves result untouched on success, so NoError from the initializer stands;
                // otherwise it sets DeviceNotFound or DeviceDisconnected, and the read below is
                // skipped.
                await EstablishConnectionAsync(result);

                if (result.ErrorCode == DeviceErrorCodes.NoError)
                {
                    var currentTimeChar = await GetCurrentTimeCharacteristicAsync();
                    var currentTimeCharTask = currentTimeChar.ReadAsync(cancellationToken);

                    // Throws TimeoutException if the timer wins the race, and that exception lands
                    // in the first catch below.
                    await HandleAwaitableTask(currentTimeCharTask, ReadTimeout);

                    // A cancelled caller token is reported through the same TimedOut path as a
                    // real timeout.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new TimeoutException("GetDeviceDateTimeAsync timed out");
                    }

                    result.DeviceDateTimeOffset = Conversions.TimeByteToDateTimeOffset(currentTimeCharTask.Result, true);
                    result.ErrorCode = DeviceErrorCodes.NoError;
                }
            }
            catch (TimeoutException ex)
            {
                result.ErrorCode = DeviceErrorCodes.TimedOut;
                // The stack trace, not the message, goes into ErrorDescription; the message only
                // reaches the debug log.
                result.ErrorDescription = ex.StackTrace;
                System.Diagnostics.Debug.WriteLine("============================GetDeviceDateTimeAsync : " + ex.Message + "============================");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("============================GetDeviceDateTimeAsync failed : " + ex.Message + "============================");
                // Keeps an error code already set by EstablishConnectionAsync and only fills in
                // OperationFailed when none was set.
                if (result.ErrorCode == DeviceErrorCodes.NoError)
                {
                    result.ErrorCode = DeviceErrorCodes.OperationFailed;
                }
            }

            return result;
        }

        public virtual Task<BaseDTO> SetDeviceDateTimeAsync(DateTimeOffset dateTime)
        {
            throw new NotImplementedException();
        }

        public virtual Task<BaseDTO> SyncDeviceDateTimeAsync()
        {
            throw new NotImplementedException();
        }

        public virtual void DeviceDisconnected()
        {
        }

        public virtual void DeviceConnectionLost()
        {
        }

        /// <summary>
        /// Scan for BLE device of particular device type
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public async Task<DeviceDTO> ScanDevicesAsync(List<ExternalDeviceName> deviceNames, int timeSpan = 5000, 
            bool exactMatch = false)
        {
            // Any held device is disconnected before scanning; BleDevice itself stays set.
            if (BleDevice != null)
            {
                await DisconnectFromDeviceAsync();
            }

            var result = new DeviceDTO();

            List<Plugin.BLE.Abstractions.Contracts.IDevice> scannedDevices = new List<Plugin.BLE.Abstractions.Contracts.IDevice>();

            // A device is added only if its name is not blank, its Id is not already listed, and
            // its name matches. With exactMatch, the name must map through DeviceNameMapper to one
            // of deviceNames. Otherwise it is a case-insensitive substring test, so "Contour Next
            // One" matches Contour.
            EventHandler<Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs> DeviceDiscoverEventHandler = (s, a) =>
            {
                // App cannot access bonded devices, hence use name to match.
                System.Diagnostics.Debug.WriteLine($"============================ScanDevicesAsync | Found Device = {a.Device.Name} | {a.Device.Id}============================");

                if (exactMatch)
                {
                    if (!string.IsNullOrWhiteSpace(a.Device.Name) && scannedDevices.Where(x => x.Id == a.Device.Id).Count() == 0 &&
                        deviceNames.Any(x => x == DeviceNameMapper(a.Device.Name)))
                    {
                        scannedDevices.Add(a.Device);
                    }
                }
                else
                {

                    if (!string.IsNullOrWhiteSpace(a.Device.Name) && scannedDevices.Where(x => x.Id == a.Device.Id).Count() == 0 &&
                    deviceNames.Any(x => a.Device.Name.ToLower().IndexOf(x.ToString().ToLower(), 0, StringComparison.CurrentCultureIgnoreCase) != -1))
                    {
                        scannedDevices.Add(a.Device);
                    }
                }
            };

            CrossBluetoothLE.Current.Adapter.DeviceDiscovered += DeviceDiscoverEventHandler;

            // timeSpan sets the adapter-wide scan timeout for this scan; the ScanTimeout property
            // is only used by ScanDeviceAsync, which sets the adapter value again.
            CrossBluetoothLE.Current.Adapter.ScanTimeout = timeSpan;
            // Awaiting the scan holds this method until the adapter's scan timeout ends, so the
            // list holds everything seen during that window.
            await CrossBluetoothLE.Current.Adapter.StartScanningForDevicesAsync();

            // Detaching the handler keeps later scans from adding devices to this list.
            CrossBluetoothLE.Current.Adapter.DeviceDiscovered -= DeviceDiscoverEventHandler;

            result.ErrorCode = DeviceErrorCodes.NoError;
            // Strongest signal first: a device at -40 dBm is listed before one at -70 dBm.
            result.Devices = scannedDevices?.OrderByDescending(x => x.Rssi).ToList();

            return result;
        }

        /// <summary>
        /// Single-name variant of the scan above with the same flow. Here the name test is
        /// IsNullOrEmpty, so a whitespace-only name passes the first check before the match is
        /// tested.
        /// </summary>
        public async Task<DeviceDTO> ScanDevicesAsync(ExternalDeviceName deviceName, int timeSpan = 5000, bool exactMatch = false)
        {
            if (BleDevice != null)
            {
                await DisconnectFromDeviceAsync();
            }

            var result = new DeviceDTO();

            List<Plugin.BLE.Abstractions.Contracts.IDevice> scannedDevices = new List<Plugin.BLE.Abstractions.Contracts.IDevice>();

            EventHandler<Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs> DeviceDiscoverEventHandler = (s, a) =>
            {
                // App cannot access bonded devices, hence use name to match.
                System.Diagnostics.Debug.WriteLine($"============================ScanDevicesAsync | Found Device = {a.Device.Name} | {a.Device.Id}============================");

                if (exactMatch)
                {
                    // In exact mode, a name DeviceNameMapper cannot map becomes Default, so it
                    // only matches when deviceName is Default.
                    if (!string.IsNullOrEmpty(a.Device.Name) && scannedDevices.Where(x => x.Id == a.Device.Id).Count() == 0 &&
                        DeviceNameMapper(a.Device.Name) == deviceName)
                        scannedDevices.Add(a.Device);
                }
                else
                {
                    if (!string.IsNullOrEmpty(a.Device.Name) && scannedDevices.Where(x => x.Id == a.Device.Id).Count() == 0 &&
                        a.Device.Name.ToLower().IndexOf(deviceName.ToString().ToLower(), 0, StringComparison.CurrentCultureIgnoreCase) != -1)
                        scannedDevices.Add(a.Device);
                }
            };

            CrossBluetoothLE.Current.Adapter.DeviceDiscovered += DeviceDiscoverEventHandler;

            CrossBluetoothLE.Current.Adapter.ScanTimeout = timeSpan;
            await CrossBluetoothLE.Current.Adapter.StartScanningForDevicesAsync();

            CrossBluetoothLE.Current.Adapter.DeviceDiscovered -= DeviceDiscoverEventHandler;

            result.ErrorCode = DeviceErrorCodes.NoError;
            result.Devices = scannedDevices?.OrderByDescending(x => x.Rssi).ToList();

            return result;
        }


        /// <summary>
        /// Connects BleDevice within ConnectionTimeout; exceptions from the library or from the
        /// timeout wrapper reach the caller. It needs BleDevice to be set first.
        /// </summary>
        public async Task ConnectToDeviceAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            Utilities.LogHelper.Log("ConnectToDeviceAsync", $"Started for device: {DeviceUUID}");

            System.Threading.CancellationTokenSource connectCancellationTokenSource = null;
            // With no caller token (default and CancellationToken.None compare equal), a local
            // source is made so HandleAwaitableTask can cancel the connect attempt on timeout.
            // With a caller token, the source stays null and only the caller can cancel.
            if (cancellationToken == default(System.Threading.CancellationToken))
            {
                connectCancellationTokenSource = new System.Threading.CancellationTokenSource();
                cancellationToken = connectCancellationTokenSource.Token;
            }

            // isForConnect is true because the device is not connected yet. Without it, the timer
            // loop would stop at once on IsDeviceConnected being false and every connect would
            // report a timeout.
            await HandleAwaitableTask(
                    CrossBluetoothLE.Current.Adapter.ConnectToDeviceAsync(BleDevice,
                        new Plugin.BLE.Abstractions.ConnectParameters(autoConnect: AutoConnect, forceBleTransport: false), cancellationToken),
                    ConnectionTimeout,
                    connectCancellationTokenSource,
                    true);

            // The pending reconnect id survives only when it names this device and the connect did
            // not succeed, so a later auto-connect event for it is still accepted.
            if (BleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected 
                || !DeviceUUID.Equals(_autoConnectDeviceUUID))
            {
                _autoConnectDeviceUUID = Guid.Empty;
            }

            Utilities.LogHelper.Log("ConnectToDeviceAsync", $"Completed for device: {DeviceUUID}");
        }

        /// <summary>
        /// Disconnects only a device that is currently Connected. Errors are logged and not
        /// rethrown, so callers such as the BleDevice setter and the scans go on regardless.
        /// </summary>
        public async Task DisconnectFromDeviceAsync()
        {
            Utilities.LogHelper.Log("DisconnectFromDeviceAsync", "Started");
            try
            {
                if (_bleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                {
                    System.Diagnostics.Debug.WriteLine($"============================HandleAwaitableTask called : DisconnectFromDeviceAsync============================");
                    // Uses ConnectionTimeout, and the timer runs only while the device still
                    // reports Connected.
                    await HandleAwaitableTask(CrossBluetoothLE.Current.Adapter.DisconnectDeviceAsync(_bleDevice), ConnectionTimeout);                    
                    Utilities.LogHelper.Log("DisconnectFromDeviceAsync", "Completed");
                    return;
                }
            }
            catch (Exception ex)
            {
                Utilities.LogHelper.Log("DisconnectFromDeviceAsync", "Failed: " + ex.Message);
            }

            // Reached when no disconnect was needed and also after a caught failure.
            Utilities.LogHelper.Log("DisconnectFromDeviceAsync", "Ended: Not required");
        }

        public void UnpairDevice()
        {
            // The native device object's ToString value is the identifier handed to the adapter.
            CrossBluetoothLE.Current.Adapter.UnpairDevice(((object)BleDevice.NativeDevice).ToString());
        }

        /// <summary>
        /// Reads the device's serial number and returns it as UTF-8 text in ErrorDescription with
        /// NoError; any other outcome keeps the code OperationFailed.
        /// </summary>
        public virtual async Task<BaseDTO> GetSerialNumberAsync()
        {
            // Starts as OperationFailed because EstablishConnectionAsync leaves the code untouched
            // on success, and a missing characteristic should also report failure.
            var result = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };

            try
            {
                await EstablishConnectionAsync(result);

                // Only DeviceNotFound returns early; a DeviceDisconnected result goes on to the
                // service lookup.
                if (result.ErrorCode == DeviceErrorCodes.DeviceNotFound)
                {
                    return result;
                }

                var deviceInfoService = await GetServiceAsync(new Guid("0000180a-0000-1000-8000-00805f9b34fb"));
                // Looked up directly on the service, so HandleAwaitableTask's timeout does not
                // apply here or to the read below. A null service from GetServiceAsync ends in the
                // catch block with OperationFailed.
                var serialNoCharacteristic = await deviceInfoService.GetCharacteristicAsync(new Guid("00002A25-0000-1000-8000-00805f9b34fb"));

                if (serialNoCharacteristic != null)
                {
                    var deviceSerialNoBytes = await serialNoCharacteristic.ReadAsync();
                    result.ErrorCode = DeviceErrorCodes.NoError;
                    result.ErrorDescription = System.Text.Encoding.UTF8.GetString(deviceSerialNoBytes, 0, deviceSerialNoBytes.Length);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"============================DeviceConnectionException to known device failed: {ex.Message}============================");
                _isReading = false;
                result.ErrorCode = DeviceErrorCodes.OperationFailed;
            }

            return result;
        }

        /// <summary>
        /// Both overloads forward to GetDataFromDeviceAsync; this one passes no reading time, so
        /// ReadDataAsync gets the default DateTimeOffset.
        /// </summary>
        public Task<DeviceObservationDTO> GetObservationsFromDeviceAsync(long lastReadingSequenceNo, int noOfRecords = -1, ObservationType observationType = ObservationType.All)
        {
            return GetDataFromDeviceAsync(observationType, lastReadingSequenceNo);
        }
        public Task<DeviceObservationDTO> GetObservationsFromDeviceAsync(long lastReadingSequenceNo, DateTimeOffset lastReadingDataTime, ObservationType observationType = ObservationType.All)
        {
            return GetDataFromDeviceAsync(observationType, lastReadingSequenceNo, lastReadingDataTime);
        }

        public virtual Task<BaseDTO> UpdateDeviceFirmware()
        {
            throw new NotImplementedException();
        }

        public virtual Task<BaseDTO> SendNotificationToDevice(string messageText = "",
            AlertCategory alertCategory = AlertCategory.SMS,
            int vibrationDuration = 2000, int pauseDuration = 0, int alertRepeatCount = 1, int badgeCount = 1)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes the four adapter handlers attached in the constructor. The device connection is
        /// left as it is.
        /// </summary>
        public void Dispose()
        {
            CrossBluetoothLE.Current.Adapter.DeviceDisconnected -= Adapter_DeviceDisconnected;
            CrossBluetoothLE.Current.Adapter.DeviceConnectionLost -= Adapter_DeviceConnectionLost;
            CrossBluetoothLE.Current.Adapter.DeviceConnected -= Adapter_DeviceConnected;
            CrossBluetoothLE.Current.Adapter.DeviceAutoConnected -= Adapter_DeviceAutoConnected;
        }

        #region Protected Methods

        /// <summary>
        /// Makes sure a connected BleDevice exists and records a failure in result without
        /// throwing. It searches only the adapter's connected devices, unlike GetBleDeviceAsync,
        /// which also scans. Exceptions from ConnectToDeviceAsync still propagate.
        /// </summary>
        protected async Task EstablishConnectionAsync(BaseDTO result)
        {
            if (BleDevice == null)
            {
                // Going through the setter also sets DeviceUUID, here to the same value or to
                // Empty when nothing is found.
                BleDevice = GetFromConnectedDevices(DeviceUUID);
                if (BleDevice == null)
                {
                    result.ErrorCode = DeviceErrorCodes.DeviceNotFound;
                    return;
                }
            }
            if (!IsDeviceConnected)
            {
                await ConnectToDeviceAsync();
                if (!IsDeviceConnected)
                {
                    result.ErrorCode = DeviceErrorCodes.DeviceDisconnected;
                }
            }
        }

        /// <summary>
        /// Returns the device for _deviceUUID, looking first in the adapter's connected list and
        /// then scanning. The fields are written directly, so the setters' reset and disconnect
        /// steps do not run and DeviceUUID does not change. Returns null when neither search finds
        /// the device.
        /// </summary>
        protected async Task<Plugin.BLE.Abstractions.Contracts.IDevice> GetBleDeviceAsync()
        {
            if (_bleDevice == null || !_bleDevice.Id.Equals(_deviceUUID))
            {
                _bleDevice = GetFromConnectedDevices(_deviceUUID);

                if (_bleDevice == null)
                {
                    _bleDevice = await ScanDeviceAsync(_deviceUUID);
                }
            }

            return _bleDevice;
        }

        /// <summary>
        /// Returns null if no connected device has that id.
        /// </summary>
        protected Plugin.BLE.Abstractions.Contracts.IDevice GetFromConnectedDevices(Guid deviceUUID)
        {
            return CrossBluetoothLE.Current.Adapter.ConnectedDevices.Where(device => device.Id == deviceUUID).FirstOrDefault();            
        }

        protected virtual void AutoConnectedToDevice(Plugin.BLE.Abstractions.Contracts.IDevice device)
        {
        }

        /// <summary>
        /// Virtual so a derived class can point the clock read at different UUIDs. The two strings
        /// are parsed with new Guid in GetCharacteristicFromServiceAsync.
        /// </summary>
        protected virtual Task<Plugin.BLE.Abstractions.Contracts.ICharacteristic> GetCurrentTimeCharacteristicAsync()
        {
            return GetCharacteristicFromServiceAsync("00001805-0000-1000-8000-00805f9b34fb", "00002a2b-0000-1000-8000-00805f9b34fb");
        }

        protected async Task<System.Collections.Generic.IReadOnlyList<Plugin.BLE.Abstractions.Contracts.IService>> GetAllServicesAsync()
        {
            var  servicesDiscoveryTask = BleDevice.GetServicesAsync();
            System.Diagnostics.Debug.WriteLine($"============================HandleAwaitableTask called : servicesDiscoveryTask============================");
            await HandleAwaitableTask(servicesDiscoveryTask, ReadTimeout);
            // After HandleAwaitableTask returns normally, the discovery task has won the race; a
            // faulted task gives null here instead of an exception.
            if (servicesDiscoveryTask.IsCompleted && !servicesDiscoveryTask.IsFaulted)
            {
                return servicesDiscoveryTask.Result;
            }
            System.Diagnostics.Debug.WriteLine("============================servicesDiscoveryTask did not complete/is faulted============================");
            return null;
        }

        protected async Task<Plugin.BLE.Abstractions.Contracts.IService> GetServiceAsync(Guid serviceId)
        {
            var serviceDiscoveryTask = BleDevice.GetServiceAsync(serviceId);
            System.Diagnostics.Debug.WriteLine($"============================HandleAwaitableTask called : serviceDiscoveryTask============================");
            await HandleAwaitableTask(serviceDiscoveryTask, ReadTimeout);
            if (serviceDiscoveryTask.IsCompleted && !serviceDiscoveryTask.IsFaulted)
            {
                return serviceDiscoveryTask.Result;
            }
            System.Diagnostics.Debug.WriteLine("============================serviceDiscoveryTask did not complete/is faulted============================");
            return null;
        }

        protected async Task<System.Collections.Generic.IEnumerable<Plugin.BLE.Abstractions.Contracts.ICharacteristic>> GetCharacteristicsAsync(Plugin.BLE.Abstractions.Contracts.IService service)
        {
            var characteristicCollectionTask = service.GetCharacteristicsAsync();
            System.Diagnostics.Debug.WriteLine($"============================HandleAwaitableTask called : characteristicCollectionTask============================");
            await HandleAwaitableTask(characteristicCollectionTask, ReadTimeout);
            // Faulted or cancelled discovery gives null, so callers must check before use.
            if (characteristicCollectionTask.IsFaulted || characteristicCollectionTask.IsCanceled)
            {
                System.Diagnostics.Debug.WriteLine("============================characteristicCollectionTask did not complete/is faulted============================");
                return null;
            }
            return characteristicCollectionTask.Result;
        }

        protected async Task<Plugin.BLE.Abstractions.Contracts.ICharacteristic> GetCharacteristicAsync(Plugin.BLE.Abstractions.Contracts.IService service, Guid characteristicId)
        {
            var characteristicTask = service.GetCharacteristicAsync(characteristicId);
            System.Diagnostics.Debug.WriteLine($"============================HandleAwaitableTask called : characteristicTask============================");
            await HandleAwaitableTask(characteristicTask, ReadTimeout);
            if (characteristicTask.IsFaulted || characteristicTask.IsCanceled)
            {
                System.Diagnostics.Debug.WriteLine("============================characteristicTask did not complete/is faulted============================");
                return null;
            }

            return characteristicTask.Result;
        }

        /// <summary>
        /// Unlike the getters above, this reports failure by throwing an Exception whose message is
        /// CharacteristicNotFound, ServiceNotFound, DeviceNotFound or DeviceNotConnected. The local
        /// BaseDTO only collects the connection status.
        /// </summary>
        protected async Task<Plugin.BLE.Abstractions.Contracts.ICharacteristic> GetCharacteristicFromServiceAsync(string serviceUUID, string characteristicUUID)
        {
            Utilities.LogHelper.Log("GetCharacteristicFromServiceAsync", "Started");
            var result = new BaseDTO { ErrorCode = DeviceErrorCodes.NoError };

            await EstablishConnectionAsync(result);

            if (result.ErrorCode == DeviceErrorCodes.NoError)
            {
                var requiredService = await GetServiceAsync(new Guid(serviceUUID));
                if (requiredService != null)
                {
                    var characteristic = await GetCharacteristicAsync(requiredService, new Guid(characteristicUUID));

                    if (characteristic != null)
                    {
                        return characteristic;
                    }

                    throw new Exception("CharacteristicNotFound");
                }

                throw new Exception("ServiceNotFound");
            }

            if (result.ErrorCode == DeviceErrorCodes.DeviceNotFound)
            {
                Utilities.LogHelper.Log("GetCharacteristicFromServiceAsync", "DeviceNotFound");
                throw new Exception("DeviceNotFound");
            }

            // Any connection error code other than DeviceNotFound, such as DeviceDisconnected,
            // ends here.
            throw new Exception("DeviceNotConnected");
        }

        /// <summary>
        /// Reads observations in four steps: check Bluetooth, find the device (scanning if needed),
        /// connect, then hand off to ReadDataAsync. Before the read, every failure, including a
        /// connect timeout, is reported as DeviceNotFound in the DTO. The caller of the first
        /// overload gets the default DateTimeOffset as lastReadingDataTime.
        /// </summary>
        protected async Task<DeviceObservationDTO> GetDataFromDeviceAsync(ObservationType observationType, long sequenceNo = 0, DateTimeOffset lastReadingDataTime = new DateTimeOffset())
        {
            Utilities.LogHelper.Log("GetDataFromDeviceAsync", "Started");
            var observationDTO = new DeviceObservationDTO();

            _isReading = true;

            if (!TurnOnMobileBluetooth())
            {
                _isReading = false;
                observationDTO.ErrorCode = DeviceErrorCodes.MobileBluetoothOff;
                return observationDTO;
            }

            try
            {
                // The return value is not needed because the BleDevice getter reads the same
                // _bleDevice field it sets.
                await GetBleDeviceAsync();

                if (BleDevice == null)
                {
                    _isReading = false;
                    observationDTO.ErrorCode = DeviceErrorCodes.DeviceNotFound;
                    return observationDTO;
                }

                if (BleDevice.State != Plugin.BLE.Abstractions.DeviceState.Connected)
                {
                    await ConnectToDeviceAsync();
                }
            }
            catch(DeviceConnectionException ex)
            {
                Utilities.LogHelper.Log("GetDataFromDeviceAsync", "Failed GetDataFromDeviceAsync: " + ex.Message);
                System.Diagnostics.Debug.WriteLine($"============================DeviceConnectionException to known device failed: {ex.Message}============================");
                _isReading = false;
                observationDTO.ErrorCode = DeviceErrorCodes.DeviceNotFound;
                return observationDTO;
            }
            catch (Exception ex)
            {
                Utilities.LogHelper.Log("GetDataFromDeviceAsync", "Failed Exception: " + ex.Message);
                System.Diagnostics.Debug.WriteLine($"============================Connect to known device failed: {ex.Message}============================");
                _isReading = false;
                observationDTO.ErrorCode = DeviceErrorCodes.DeviceNotFound;
                return observationDTO;
            }
            
            // ReadDataAsync runs outside the try blocks, so exceptions it throws reach the caller.
            observationDTO = await ReadDataAsync(observationType, sequenceNo, lastReadingDataTime);
            
            System.Diagnostics.Debug.WriteLine($"============================BLE Connection: {BleDevice?.State} | {IsDeviceConnected}============================");
            _isReading = false;
            _readingStarted = false;
            Utilities.LogHelper.Log("GetDataFromDeviceAsync", "Completed");
            
            return observationDTO;
        }

        /// <summary>
        /// Called by GetDataFromDeviceAsync once the device is connected. The body here throws
        /// NotImplementedException, so a read only produces data where a derived class overrides
        /// it.
        /// </summary>
        protected virtual Task<DeviceObservationDTO> ReadDataAsync(ObservationType observationType, long sequenceNo, DateTimeOffset lastReadingDataTime)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// `GetServicesAsync` -pattern does not have a timeout. To prevent potential deadlock cases,
        /// the following wrapper-function is used to ensure a timeout.
        /// </summary>
        /// <param name="awaitableTask"></param>
        /// <param name="timeout"></param>
        /// <param name="cancelTokenSource"></param>
        /// <returns></returns>
        protected async Task<bool> HandleAwaitableTask(Task awaitableTask, int timeout, System.Threading.CancellationTokenSource cancelTokenSource = null, bool isForConnect = false, bool shouldEvaluateTask = false)
        {
            // Races awaitableTask against a timer task. The timer loop ends when this method
            // signals it, when the device stops reporting Connected (skipped when isForConnect is
            // true), or when timeout milliseconds pass. Trace with timeout 10000: a read that
            // finishes at 800 ms returns true; a disconnect at 2 s ends the timer first and throws
            // TimeoutException.
            var elapsedDuration = TimeSpan.FromMilliseconds(0);
            var startTime = DateTime.Now;

            bool cancelTimeoutTask = false;
            var dateTimeTimeoutTask = Task.Run(() =>
            {
                while (!cancelTimeoutTask && (isForConnect || IsDeviceConnected)  && elapsedDuration.TotalMilliseconds < timeout)
                {
                    elapsedDuration = DateTime.Now - startTime;
                }
            });

            // A faulted awaitableTask also wins the race without throwing here, which is why
            // callers inspect IsFaulted or IsCanceled afterwards.
            if (await Task.WhenAny(awaitableTask, dateTimeTimeoutTask) != awaitableTask)
            {
                // Only a caller-supplied source is cancelled, which stops the library operation
                // that holds its token.
                if (cancelTokenSource != null && !cancelTokenSource.IsCancellationRequested)
                    cancelTokenSource.Cancel();

                System.Diagnostics.Debug.WriteLine($"============================Awaitable Task Failed============================");
                // Tells the timer loop to stop spinning once the outcome is known.
                cancelTimeoutTask = true;
                throw new TimeoutException("HandleAwaitableTask timed out");
            }

            System.Diagnostics.Debug.WriteLine($"============================Awaitable Task Completed============================");
            cancelTimeoutTask = true;
            if (shouldEvaluateTask)
            {
                // Only valid when awaitableTask is a Task<bool>, as with
                // WriteCharacteristicAsync's WriteAsync; a faulted task rethrows here.
                return ((Task<bool>)awaitableTask).Result;
            }
            return true;
        }

        /// <summary>
        /// Writes data within ReadTimeout. It changes result only on failure or cancellation, so a
        /// successful write leaves its code as it was. A TimeoutException from HandleAwaitableTask
        /// reaches the caller.
        /// </summary>
        protected async Task WriteCharacteristicAsync(Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic, byte[] data, BaseDTO result)
        {
            // This source also cancels itself after ReadTimeout, which the check below catches.
            System.Threading.CancellationTokenSource cancellationTokenSource = new System.Threading.CancellationTokenSource(ReadTimeout);

            if (await HandleAwaitableTask(characteristic.WriteAsync(data, cancellationTokenSource.Token),
                ReadTimeout, cancellationTokenSource, false, true))
            {
                // WriteAsync reported success, but a cancelled token still marks the write
                // TimedOut.
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    result.ErrorCode = DeviceErrorCodes.TimedOut;
                    System.Diagnostics.Debug.WriteLine($"============================CharacteristicWriteAsync : TimedOut for characteristic {characteristic.Name} {characteristic.Id}============================");
                }
            }
            else
            {
                result.ErrorCode = DeviceErrorCodes.OperationFailed;
                System.Diagnostics.Debug.WriteLine($"============================CharacteristicWriteAsync : Failed for characteristic {characteristic.Name} {characteristic.Id}============================");
            }
        }

        protected virtual void ResetFlags()
        {
            
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Handles the adapter's auto-connect event. An accepted device becomes BleDevice, the
        /// pending reconnect id is cleared and AutoConnectedToDevice is called; others are only
        /// logged.
        /// </summary>
        private void Adapter_DeviceAutoConnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            Utilities.LogHelper.Log("Adapter_DeviceAutoConnected", $"Started expected device: {_autoConnectDeviceUUID}");
            if (e != null && e.Device != null)
            {
                // Accepts the manager's own device, or any device while none is set, when
                // AutoConnect is on; otherwise only the device whose reconnect is pending.
                if ((AutoConnect && (DeviceUUID.Equals(Guid.Empty) || DeviceUUID.Equals(e.Device.Id)))
                    || (_autoConnectDeviceUUID).Equals(e.Device.Id))
                {
                    Utilities.LogHelper.Log("Adapter_DeviceAutoConnected", $"Completed successfully");

                    _autoConnectDeviceUUID = Guid.Empty;
                    // Through the setter, so a different device held before is disconnected and
                    // DeviceUUID follows the new device.
                    BleDevice = e.Device; 
                    AutoConnectedToDevice(e.Device);
                }
                else
                {
                    Utilities.LogHelper.Log("Adapter_DeviceAutoConnected", $"Failed: {AutoConnect} | {_autoConnectDeviceUUID} | {e.Device.Id}");
                }
            }

            Utilities.LogHelper.Log("Adapter_DeviceAutoConnected", $"Ended");
        }

        private void Adapter_DeviceConnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            
        }

        /// <summary>
        /// Starts a reconnect when the managed device loses its connection. While a reconnect is
        /// already pending, later loss events are only logged.
        /// </summary>
        private async void Adapter_DeviceConnectionLost(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceErrorEventArgs e)
        {
            Utilities.LogHelper.Log("Adapter_DeviceConnectionLost", $"Called expected device: {_autoConnectDeviceUUID} : AutoConnect: {AutoConnect}");
            if (e != null && e.Device != null && _autoConnectDeviceUUID.Equals(Guid.Empty))
            {
                Utilities.LogHelper.Log("Adapter_DeviceConnectionLost", $"Called for device: {e.Device?.Id} | {e.Device?.Name} || Current device: {DeviceUUID}");
                
                if (!DeviceUUID.Equals(Guid.Empty) && e.Device.Id.Equals(DeviceUUID))
                {
                    Utilities.LogHelper.Log("Adapter_DeviceConnectionLost", $"Device Disconnected: req: {DeviceUUID} | got: {e?.Device?.Id} | AutoConnect: {AutoConnect} | OS: {Xamarin.Forms.Device.RuntimePlatform}");

                    // Records the id for reconnecting before DeviceConnectionLost runs, so the
                    // hook and the auto-connect paths see it as pending.
                    _autoConnectDeviceUUID = new Guid(DeviceUUID.ToString());
                    DeviceConnectionLost();

                    // Only on iOS with AutoConnect does this retry in code. Elsewhere the pending
                    // id waits for an auto-connect event or a later ConnectToDeviceAsync.
                    if (AutoConnect && Xamarin.Forms.Device.RuntimePlatform == "iOS")
                    {
                        Utilities.LogHelper.Log("Adapter_DeviceConnectionLost", $"calling AutoConnectToDisconnectedDeviceAsync: req: {DeviceUUID} | got: {e?.Device?.Id}");
                        await AutoConnectToDisconnectedDeviceAsync();
                    }
                }
                else
                {
                    Utilities.LogHelper.Log("Adapter_DeviceConnectionLost", $"Empty Guid or not required device: req: {DeviceUUID} | got: {e?.Device?.Id}");
                }
            }

            Utilities.LogHelper.Log("Adapter_DeviceConnectionLost", $"Ended");
        }

        /// <summary>
        /// Makes at most three connection attempts and stops early once the pending id is cleared,
        /// either here on success or by Adapter_DeviceAutoConnected or ConnectToDeviceAsync in the
        /// meantime. A thrown attempt still counts: if attempt 1 throws and attempt 2 connects, the
        /// log reports 2 attempts.
        /// </summary>
        private async Task AutoConnectToDisconnectedDeviceAsync()
        {
            Utilities.LogHelper.Log("AutoConnectToDisconnectedDeviceAsync", $"Started for: {_autoConnectDeviceUUID}");
            int attemptCount = 0;

            while (attemptCount < 3 && !_autoConnectDeviceUUID.Equals(Guid.Empty))
            {
                try
                {
                    Utilities.LogHelper.Log("AutoConnectToDisconnectedDeviceAsync", $"AutoConnecting: {_autoConnectDeviceUUID}"); 
                    attemptCount++;

                    var bleDevice = await CrossBluetoothLE.Current.Adapter.ConnectToKnownDeviceAsync(_autoConnectDeviceUUID);

                    Utilities.LogHelper.Log("AutoConnectToDisconnectedDeviceAsync", $"Comparing: {bleDevice?.Id} | {_autoConnectDeviceUUID}");
                    
                    // If the connection fails the result is an empty guid
                    if (bleDevice != null && !bleDevice.Id.Equals(Guid.Empty))
                    {
                        _autoConnectDeviceUUID = Guid.Empty;
                        Utilities.LogHelper.Log("AutoConnectToDisconnectedDeviceAsync", $"AutoConnected to {bleDevice.Id} | {bleDevice.Name} in { attemptCount } attempts");
                        // Clearing the pending id first ends the loop after this pass, and the
                        // setter makes this device current.
                        BleDevice = bleDevice; 
                        AutoConnectedToDevice(BleDevice);
                    }
                    else
                    {
                        Utilities.LogHelper.Log("AutoConnectToDisconnectedDeviceAsync", $"AutoConnected Other: {bleDevice.Id} in { attemptCount } attempts");
                    }
                }
                catch (Exception ex)
                {
                    Utilities.LogHelper.Log("AutoConnectToDisconnectedDeviceAsync", $"AutoConnectionFailed: attempts: {attemptCount} | {ex.Message} | {ex.InnerException}");
                }
            }

            Utilities.LogHelper.Log("AutoConnectToDisconnectedDeviceAsync", $"Ended");
        }

        /// <summary>
        /// Forwards only disconnects of the current BleDevice to the DeviceDisconnected hook; the
        /// pending reconnect state is not touched.
        /// </summary>
        private void Adapter_DeviceDisconnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            Utilities.LogHelper.Log("Adapter_DeviceDisconnected", $"Started for: {e?.Device?.Id}");
            if (e != null && e.Device != null && e.Device.Id == BleDevice?.Id)
            {
                DeviceDisconnected();
            }
            
            Utilities.LogHelper.Log("Adapter_DeviceDisconnected", "Ended");
        }
        #endregion

        #region Private Mehods
        /// <summary>
        /// Finds one device by id on a thread-pool thread. Scanning starts without awaiting, and a
        /// loop polls until the discovery handler captures the device or ScanTimeout ends, then
        /// scanning stops. Trace with ScanTimeout 5000: a device seen at 1.2 s ends the wait at
        /// about 1.2 s.
        /// </summary>
        private Task<Plugin.BLE.Abstractions.Contracts.IDevice> ScanDeviceAsync(Guid Uuid)
        {
            return Task.Run(async () =>
            {
                Plugin.BLE.Abstractions.Contracts.IDevice requiredDevice = null;
                var startTime = DateTime.Now;

                EventHandler<Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs> DeviceDiscoverEventHandler = (s, a) =>
                {
                    System.Diagnostics.Debug.WriteLine($"============================requiredDevice: {_deviceUUID} | {Uuid} || DEVICE: {a.Device.Id} | {a.Device.Name}============================");
                    if (a.Device.Id.Equals(Uuid)) { requiredDevice = a.Device; }
                };

                CrossBluetoothLE.Current.Adapter.DeviceDiscovered += DeviceDiscoverEventHandler;
                // Overwrites the adapter-wide timeout set by any earlier ScanDevicesAsync call.
                CrossBluetoothLE.Current.Adapter.ScanTimeout = ScanTimeout;            
                 
                _ = CrossBluetoothLE.Current.Adapter.StartScanningForDevicesAsync();
                var elapsedDuration = DateTime.Now - startTime;
                
                await Task.Run(() =>
                {
                    while (requiredDevice == null && elapsedDuration.TotalMilliseconds <= ScanTimeout)
                    {
                        elapsedDuration = DateTime.Now - startTime;
                    }
                });

                await CrossBluetoothLE.Current.Adapter.StopScanningForDevicesAsync();
                // Detaching after stopping means no more discoveries can change requiredDevice.
                CrossBluetoothLE.Current.Adapter.DeviceDiscovered -= DeviceDiscoverEventHandler;

                if (requiredDevice == null)
                {
                    // If the scan missed the device, falls back to devices the adapter already
                    // holds connected; null if none matches.
                    requiredDevice = CrossBluetoothLE.Current.Adapter.ConnectedDevices?.FirstOrDefault(x => x.Id.Equals(Uuid));
                    System.Diagnostics.Debug.WriteLine($"============================requiredDevice | {_deviceUUID} | {Uuid} | {requiredDevice}============================");
                }

                return requiredDevice;
            });
        }

        /// <summary>
        /// Maps an advertised name to an ExternalDeviceName. Order matters: the exact "A6 BT" case
        /// comes first, then two case-sensitive prefixes, then a case-insensitive enum name parse.
        /// Any failure, including a null name or an unknown name, gives Default.
        /// </summary>
        public ExternalDeviceName DeviceNameMapper(string name)
        {
            switch (name)
            {
                case "A6 BT":
                    return ExternalDeviceName.A6_BT;
                default:
                    {
                        try
                        {
                            if (name.StartsWith("01319"))
                                return ExternalDeviceName.Medisana;
                            if (name.StartsWith("Contour"))
                                return ExternalDeviceName.Contour;
                            // Ignoring case lets "medisana" map to Medisana, while "contour next"
                            // misses the case-sensitive prefix above, fails to parse because of
                            // the space, and returns Default.
                            return (ExternalDeviceName)Enum.Parse(typeof(ExternalDeviceName), name, true);
                        }
                        catch
                        {
                            return ExternalDeviceName.Default;
                        }
                } 
            }
        }

        #endregion
    }
}
