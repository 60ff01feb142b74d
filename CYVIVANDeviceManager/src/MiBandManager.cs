/*
 * Controls a wrist band over Bluetooth LE through the Plugin.BLE characteristic API, as the single
 * instance of a BleDeviceManager subclass. It reads the battery and clock, sets the clock, turns
 * heart-rate monitoring on and off, sends text and vibration alerts, downloads activity history
 * and uploads firmware. Operations that write to the band first call Authenticate when _isPaired
 * is false; that handshake is stepped forward by MiBand2Characteristic_ValueUpdated through the
 * shared _pairingProcess counter, while Authenticate polls _isPaired and _pairFailed. History
 * reads and firmware upload work the same way: a method writes a request, notification handlers
 * parse replies into shared fields, and the caller busy-waits on those fields. Public methods
 * report the outcome as error codes in a BaseDTO or DeviceObservationDTO, and ResetFlags clears
 * all per-connection state before each ConnectToDeviceAsync.
 */
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using CYVIVAN.DeviceManager.Models;
using CYVIVAN.DeviceManager.Utilities;

namespace CYVIVAN.DeviceManager
{
    /// <summary>
    /// The constructor is private, so Instance is the only object. Every field below is therefore
    /// shared by all callers and by every notification handler, and two operations running at once
    /// on one band read and change the same flags.
    /// </summary>
    public class MiBandManager : BleDeviceManager
    {
        #region Members

        /// <summary>
        /// Raised with the characteristic's own event args for each notification on the activity
        /// characteristic, and raised once with null args by AutoConnectedToDevice after it
        /// subscribes.
        /// </summary>
        public event EventHandler ActivityCharacteristicUpdated;

        /// <summary>
        /// Activity data characteristic, picked by id in ReadDataAsync, which attaches
        /// DataCharacteristic_ValueUpdated to it. The handler is detached when ReadDataAsync
        /// replaces the characteristic or when ResetFlags clears it.
        /// </summary>
        ICharacteristic _activityDataCharacteristic;
        /// <summary>
        /// Activity fetch characteristic, found in the same loop; FetchCharacteristic_ValueUpdated
        /// handles its start-date and finish replies, and StartActivityReadAsync writes the fetch
        /// requests to it.
        /// </summary>
        ICharacteristic _activityFetchCharacteristic;
        /// <summary>
        /// Start of the requested history. It is sent as the fetch start date, and readings dated
        /// before it are dropped by the data handler.
        /// </summary>
        DateTimeOffset _initialDateTimeOffset;
        /// <summary>
        /// Timestamp given to the next per-minute record. The fetch handler sets it from the band's
        /// start-date reply, and each parsed record moves it forward one minute.
        /// </summary>
        DateTimeOffset _currentDateTimeOffset;
        /// <summary>
        /// Time of the last per-minute record parsed, returned as DeviceDateTimeOffset by
        /// ReadDataAsync. It starts one minute before the requested start and is reset to default
        /// after each read.
        /// </summary>
        DateTimeOffset _lastReadingDateTimeOffset;
                
        /// <summary>
        /// Packet layout the data handler expects next: HeartRate means 6-byte heart-rate records,
        /// Multiple means 4-byte per-minute step and heart-rate records.
        /// </summary>
        ObservationType _currentObservationType;

        /// <summary>
        /// Set to true only by the pairing handler when the band accepts the encrypted key. It is
        /// cleared at the start of Authenticate, on connection loss and in ResetFlags.
        /// </summary>
        bool _isPaired = false;
        /// <summary>
        /// Set by the pairing handler on any unrecognised [16, x, y] reply, which ends
        /// Authenticate's wait early with PairingFailed.
        /// </summary>
        bool _pairFailed = false;
        /// <summary>
        /// Set when the band asked for the secret key to be written again during the handshake;
        /// SendNotificationToDevice then sends nothing.
        /// </summary>
        bool _wasPairingNeeded = false;
        /// <summary>
        /// False while a steps fetch still has to follow the heart-rate fetch. The first finish
        /// reply then chains the steps request; once it is true, the next finish reply ends the
        /// read successfully.
        /// </summary>
        bool _allFetchCompleted = false;
        /// <summary>
        /// Set only by the fetch handler on the final finish reply; ReadDataAsync uses it to decide
        /// success.
        /// </summary>
        bool _readSuccess = false;
        /// <summary>
        /// Whether notifications on the activity data characteristic have been started on this
        /// link, so StartActivityReadAsync starts them at most once.
        /// </summary>
        bool _isActivityDataCharacteristicUpdatesOn = false;
        /// <summary>
        /// Same as above for the fetch characteristic.
        /// </summary>
        bool _isActivityFetchCharacteristicUpdatesOn = false;
        /// <summary>
        /// Guards SubscribeToActivityCharNotificationsAsync; once it is true, later calls return
        /// NoError at once.
        /// </summary>
        bool _isAutoHRCharacteristicUpdatesOn = false;

        /// <summary>
        /// The sbyte -1 cast to byte is 255, and (byte)(255 + 1) wraps to 0. So the first data
        /// packet of a fetch must carry counter 0, then 1, 2, and so on.
        /// </summary>
        byte lastPacketCounter = (byte)Convert.ToSByte(-1);
        /// <summary>
        /// Readings collected by the data handler during one read. ReadDataAsync returns a copy of
        /// it and clears it afterwards.
        /// </summary>
        List<DeviceObservationModel> _observationList = new List<DeviceObservationModel>();

        /// <summary>
        /// Observation type requested by the current ReadDataAsync call. It decides whether records
        /// are tagged Multiple and whether heart-rate-only records are kept.
        /// </summary>
        ObservationType _observationType = ObservationType.All;
        #endregion

        #region Firmware
        /// <summary>
        /// Whole firmware image loaded by StartFirmwareUpdate. SendFirmwareDataAsync and
        /// SendChecksumAsync read it from the notification handler.
        /// </summary>
        byte[] _firmwareDataBytes = null;
        /// <summary>
        /// Advanced by FirmwareControlCharacteristic_ValueUpdated and polled by
        /// StartFirmwareUpdate's wait loop. UpdateDeviceFirmware returns it to Idle when it
        /// finishes.
        /// </summary>
        FirmwareStatus _firmwareStatus = FirmwareStatus.Idle;
        #endregion

        /// <summary>
        /// Handshake step: 0 idle, 1 key requested, 2 encrypted key sent, 3 secret key being
        /// rewritten. The pairing handler acts on a reply only when this matches the step that
        /// reply answers.
        /// </summary>
        int _pairingProcess = 0;

        #region Singleton

        /// <summary>
        /// Created once when the type is first used. AutoConnect is switched on before any caller
        /// can reach the instance.
        /// </summary>
        public static MiBandManager Instance { get; } = new MiBandManager();

        private MiBandManager()
        {
            AutoConnect = true; //Auto connect on BT discovered.
        }
        #endregion       

        public override async Task<BaseDTO> GetBatteryInfoAsync()
        {
            Debug.WriteLine("============================GetBatteryInfoAsync called============================");
            // Starts as OperationFailed, so a short reply or an exception other than a timeout
            // (which is only logged) both report failure.
            BaseDTO responseDTO = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };

            try
            {
                // Reading the battery needs no pairing, so no Authenticate call comes before it.
                var batteryChar = await GetCharacteristicFromServiceAsync("0000fee0-0000-1000-8000-00805f9b34fb", "00000006-0000-3512-2118-0009af100700");
                
                // The source cancels itself after ReadTimeout milliseconds. It is passed both to
                // ReadAsync and to HandleAwaitableTask, then checked afterwards to detect that
                // time ran out.
                CancellationTokenSource timeoutToken = new CancellationTokenSource(ReadTimeout);
                
                Debug.WriteLine("============================GetBatteryInfoAsync ReadAsync called============================");
                var batteryInfoTask = batteryChar.ReadAsync(timeoutToken.Token);
                await HandleAwaitableTask(batteryInfoTask, ReadTimeout, timeoutToken);
                Debug.WriteLine("============================GetBatteryInfoAsync ReadAsync complete============================");

                // A cancelled token means the read did not finish in time. Throwing here routes it
                // to the TimeoutException handler, which sets TimedOut and puts the stack trace in
                // ErrorDescription; the same check-and-throw pattern follows every timed step in
                // this class.
                if (timeoutToken.IsCancellationRequested)
                {
                    throw new TimeoutException("GetBatteryInfoAsync timed out");
                }

                // The ?. gives null for a null result, and null >= 2 is false, so a null or
                // one-byte reply stays OperationFailed. Only byte 1 is used: a reply of { 0, 57 }
                // gives BatteryPercentage 57.
                if (batteryInfoTask.Result?.Length >= 2)
                {
                    responseDTO.ErrorCode = DeviceErrorCodes.NoError;
                    responseDTO.BatteryPercentage = batteryInfoTask.Result[1];
                }
            }
            catch (TimeoutException e)
            {
                responseDTO.ErrorCode = DeviceErrorCodes.TimedOut;
                responseDTO.ErrorDescription = e.StackTrace;
                Debug.WriteLine($"============================GetBatteryInfoAsync: {e.Message}============================");
            }
            catch (Exception e)
            {
                LogHelper.Log("GetBatteryInfoAsync", $"Failed : {e.Message}");
            }
            Debug.WriteLine("============================GetBatteryInfoAsync finished============================");
            return responseDTO;
        }

        public override async Task<BaseDTO> GetDeviceDateTimeAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            Debug.WriteLine("============================GetDeviceDateTimeAsync called============================");
            BaseDTO responseDTO = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };

            try
            {
                // Reads the band's clock without pairing. The same characteristic is written by
                // SetDeviceDateTimeAsync and SyncDeviceDateTimeAsync, with Conversions translating
                // between bytes and DateTimeOffset in both directions.
                var currentTimeChar = await GetCharacteristicFromServiceAsync("0000fee0-0000-1000-8000-00805f9b34fb", "00002a2b-0000-1000-8000-00805f9b34fb");

                CancellationTokenSource timeoutToken = new CancellationTokenSource(ReadTimeout);

                Debug.WriteLine("============================GetDeviceDateTimeAsync ReadAsync started============================");
                var currentTimeCharTask = currentTimeChar.ReadAsync(timeoutToken.Token);
                await HandleAwaitableTask(currentTimeCharTask, ReadTimeout, timeoutToken);
                Debug.WriteLine("============================GetDeviceDateTimeAsync ReadAsync complete============================");

                if (timeoutToken.IsCancellationRequested)
                {
                    throw new TimeoutException("GetDeviceDateTimeAsync timed out");
                }

                // If decoding throws, the general handler catches it, so the result keeps
                // OperationFailed and no time is set.
                responseDTO.DeviceDateTimeOffset = Conversions.TimeByteToDateTimeOffset(currentTimeCharTask.Result);
                responseDTO.ErrorCode = DeviceErrorCodes.NoError;
            }
            catch (TimeoutException e)
            {
                responseDTO.ErrorCode = DeviceErrorCodes.TimedOut;
                responseDTO.ErrorDescription = e.StackTrace;
                Debug.WriteLine($"============================GetDeviceDateTimeAsync: {e.Message}============================");
            }
            catch (Exception e)
            {
                LogHelper.Log("GetDeviceDateTimeAsync", $"Failed : {e.Message}");
            }
            Debug.WriteLine("============================GetDeviceDateTimeAsync finished============================");
            return responseDTO;
        }

        public override async Task<BaseDTO> SetDeviceDateTimeAsync(DateTimeOffset dateTime)
        {
            Debug.WriteLine($"============================SetDeviceDateTimeAsync called : {dateTime}============================");
            BaseDTO responseDTO = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };

            try
            {
                var currentTimeChar = await GetCharacteristicFromServiceAsync("0000fee0-0000-1000-8000-00805f9b34fb", "00002a2b-0000-1000-8000-00805f9b34fb");

                // Pairing comes before any write to the clock. A failed Authenticate result is
                // returned unchanged, so the caller sees its PairingFailed, TimedOut or
                // OperationFailed code.
                if (!_isPaired)
                {
                    var authResult = await Authenticate();
                    
                    if (authResult.ErrorCode != DeviceErrorCodes.NoError)
                    {
                        Debug.WriteLine($"============================SetDeviceDateTimeAsync auth failed============================");
                        return authResult;
                    }
                }

                Debug.WriteLine($"============================SetDeviceDateTimeAsync : Authenticate : {_isPaired}============================");
                if (_isPaired)
                {
                    CancellationTokenSource timeoutToken = new CancellationTokenSource(ReadTimeout);
                    var writeTask = currentTimeChar.WriteAsync(Conversions.DateTimeOffsetToTimeBytes(dateTime), timeoutToken.Token);
                    // The timeout check sits inside the success branch. TimedOut is reported only
                    // when HandleAwaitableTask returned true after the token was cancelled; a
                    // false result gives OperationFailed.
                    bool isSuccess = await HandleAwaitableTask(writeTask, ReadTimeout, timeoutToken, false, true);

                    if (isSuccess)
                    {
                        if (timeoutToken.IsCancellationRequested)
                        {
                            throw new TimeoutException("SetDeviceDateTimeAsync timed out");
                        }
                        responseDTO.ErrorCode = DeviceErrorCodes.NoError;
                    }
                    else
                    {
                        Debug.WriteLine($"============================SetDeviceDateTimeAsync : WriteAsync : Failed============================");
                        responseDTO.ErrorCode = DeviceErrorCodes.OperationFailed;
                    }
                }
                else
                {
                    responseDTO.ErrorCode = DeviceErrorCodes.PairingFailed;
                }
            }
            catch (TimeoutException e)
            {
                responseDTO.ErrorCode = DeviceErrorCodes.TimedOut;
                responseDTO.ErrorDescription = e.StackTrace;
                Debug.WriteLine($"============================{e.Message}============================");
            }
            catch (Exception e)
            {
                LogHelper.Log("SetDeviceDateTimeAsync", $"Failed : {e.Message}");
            }
            Debug.WriteLine("============================SetDeviceDateTimeAsync finished============================");

            return responseDTO;
        }

        /// <summary>
        /// Syncs device date and time
        /// </summary>
        /// <returns></returns>
        public override async Task<BaseDTO> SyncDeviceDateTimeAsync()
        {
            Debug.WriteLine($"============================SyncDeviceDateTime called : {DateTimeOffset.Now}============================");
            BaseDTO responseDTO = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };

            try
            {
                // The band's time is read first, and pairing is requested only if a write turns
                // out to be needed. A band already in step never has to authenticate here.
                var currentTimeChar = await GetCharacteristicFromServiceAsync("0000fee0-0000-1000-8000-00805f9b34fb", "00002a2b-0000-1000-8000-00805f9b34fb");
                
                CancellationTokenSource timeoutToken = new CancellationTokenSource(ReadTimeout);
                
                Debug.WriteLine("============================SyncDeviceDateTime ReadAsync started============================");
                var getTimeBytesTask = currentTimeChar.ReadAsync(timeoutToken.Token);
                await HandleAwaitableTask(getTimeBytesTask, ReadTimeout, timeoutToken);
                Debug.WriteLine("============================SyncDeviceDateTime ReadAsync complete============================");

                if (timeoutToken.IsCancellationRequested)
                {
                    throw new TimeoutException("SyncDeviceDateTime GET TimedOut");
                }

                var timeBytes = getTimeBytesTask.Result;
                var bandDateTimeOffset = Conversions.TimeByteToDateTimeOffset(timeBytes);

                // Convert.ToInt32 rounds the difference to the nearest whole minute, with halves
                // going to the even number. A band 29 s behind gives 0.48, so no write; 31 s gives
                // 0.52, rounded to 1, so a write; exactly 30 s gives 0.5, rounded to 0. A
                // different UTC offset forces a write even when the clock time matches.
                if (Convert.ToInt32(DateTimeOffset.Now.Subtract(bandDateTimeOffset).TotalMinutes) != 0 || DateTimeOffset.Now.Offset != bandDateTimeOffset.Offset)
                {
                    if (!_isPaired)
                    {
                        var authResult = await Authenticate();

                        if (authResult.ErrorCode != DeviceErrorCodes.NoError)
                        {
                            Debug.WriteLine($"============================SyncDeviceDateTime auth failed============================");
                            return authResult;
                        }
                    }

                    Debug.WriteLine($"============================SyncDeviceDateTime : Authenticate : {_isPaired} | Success : {responseDTO.ErrorCode == DeviceErrorCodes.NoError}============================");
                    if (_isPaired)
                    {
                        // A new token gives the write its own ReadTimeout, because the first token
                        // may already have used most of its time on the read and the pairing wait.
                        timeoutToken = new CancellationTokenSource(ReadTimeout);

                        // DateTimeOffset.Now is taken again at write time rather than reusing the
                        // value compared above, so the band gets the current moment after any
                        // pairing delay.
                        var writeTask = currentTimeChar.WriteAsync(Conversions.DateTimeOffsetToTimeBytes(DateTimeOffset.Now), timeoutToken.Token);
                        bool isSuccess = await HandleAwaitableTask(writeTask, ReadTimeout, timeoutToken, false, true);

                        if (isSuccess)
                        {
                            if (timeoutToken.IsCancellationRequested)
                            {
                                throw new TimeoutException("SyncDeviceDateTime SET TimedOut");
                            }
                            responseDTO.ErrorCode = DeviceErrorCodes.NoError;
                        }
                        else
                        {
                            responseDTO.ErrorCode = DeviceErrorCodes.OperationFailed;
                        }
                    }
                    else
                    {
                        responseDTO.ErrorCode = DeviceErrorCodes.PairingFailed;
                    }
                }
                else
                {
                    // Within a minute and with the same offset, nothing is written and the call
                    // still succeeds.
                    responseDTO.ErrorCode = DeviceErrorCodes.NoError;
                }
            }
            catch (TimeoutException e)
            {
                responseDTO.ErrorCode = DeviceErrorCodes.TimedOut;
                responseDTO.ErrorDescription = e.StackTrace;
                Debug.WriteLine($"============================SyncDeviceDateTime : {e.Message}============================");
            }
            catch (Exception e)
            {
                LogHelper.Log("SetDeviceDateTimeAsync", $"Failed : {e.Message}");
            }
            Debug.WriteLine("============================SyncDeviceDateTime finished============================");

            return responseDTO;
        }

        /// <summary>
        /// Subscribe to Activity characteristics notifications
        /// </summary>
        /// <returns></returns>
        public async Task<BaseDTO> SubscribeToActivityCharNotificationsAsync()
        {
            Debug.WriteLine("============================SubscribeToAutoHeartRateScanAsync called============================");
            LogHelper.Log("SubscribeToActivityCharNotificationsAsync", "Started");
            BaseDTO responseDTO = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };

            try
            {
                // The flag is cleared only by ResetFlags, so after a successful subscription every
                // further call on the same connection returns NoError without touching the band.
                if (_isAutoHRCharacteristicUpdatesOn)
                {
                    responseDTO.ErrorCode = DeviceErrorCodes.NoError;
                    return responseDTO;
                }

                var activityCharacteristic = await GetCharacteristicFromServiceAsync("0000fee0-0000-1000-8000-00805f9b34fb", "00000007-0000-3512-2118-0009af100700");  
                
                if (!_isPaired)
                {
                    var authResult = await Authenticate();

                    if (authResult.ErrorCode != DeviceErrorCodes.NoError)
                    {
                        Debug.WriteLine($"============================SubscribeToActivityCharNotificationsAsync auth failed============================");
                        return authResult;
                    }
                }

                Debug.WriteLine($"============================SubscribeToActivityCharNotificationsAsync : Authenticate : {_isPaired}============================");
                if (_isPaired)
                {
                    // Removing the handler before adding it keeps exactly one subscription when
                    // this runs again after an earlier attempt failed partway.
                    activityCharacteristic.ValueUpdated -= ActivityChar_ValueUpdated;
                    activityCharacteristic.ValueUpdated += ActivityChar_ValueUpdated;

                    // This source has no timeout of its own. The 20 000 ms limit is passed to
                    // HandleAwaitableTask together with the source.
                    CancellationTokenSource autoHRCharCancelTokenSource = new CancellationTokenSource();
                    var notifyAutoHRCharTask = activityCharacteristic.StartUpdatesAsync(autoHRCharCancelTokenSource.Token);
                    Debug.WriteLine("============================HandleAwaitableTask called : autoHeartRateChar StartUpdatesAsync============================");
                    LogHelper.Log("SubscribeToActivityCharNotificationsAsync", "autoHeartRateChar StartUpdatesAsync");

                    bool taskCompleted = await HandleAwaitableTask(notifyAutoHRCharTask, 20000, autoHRCharCancelTokenSource);
                    // Not completing within the limit gives OperationFailed, not TimedOut, and the
                    // flag stays false so a later call tries again.
                    if (!taskCompleted)
                    {
                        Debug.WriteLine($"============================notifyAutoHRCharTask for fetch did not complete============================");
                        LogHelper.Log("SubscribeToActivityCharNotificationsAsync", "autoHeartRateChar StartUpdatesAsync : failed");
                        responseDTO.ErrorCode = DeviceErrorCodes.OperationFailed;
                        return responseDTO;
                    }

                    // A faulted start is logged and marked handled through
                    // AggregateException.Handle, which returns true for every inner exception. It
                    // is reported as OperationFailed instead of surfacing as an unobserved task
                    // exception.
                    if (notifyAutoHRCharTask.IsFaulted)
                    {
                        notifyAutoHRCharTask.Exception.Handle((exception) =>
                        {
                            Debug.WriteLine($"============================autoHeartRateChar notification failed: {exception.Message}============================");
                            LogHelper.Log("SubscribeToActivityCharNotificationsAsync", "autoHeartRateChar notification : failed");

                            return true;
                        });
                        responseDTO.ErrorCode = DeviceErrorCodes.OperationFailed;
                        return responseDTO;
                    }

                    Debug.WriteLine("============================autoHeartRateChar notification started successfully============================");
                    LogHelper.Log("SubscribeToActivityCharNotificationsAsync", "autoHeartRateChar notification : success");

                    // Set only after notifications started without fault, which turns later calls
                    // into the early return above.
                    _isAutoHRCharacteristicUpdatesOn = true;
                    responseDTO.ErrorCode = DeviceErrorCodes.NoError;
                }
                else
                {
                    responseDTO.ErrorCode = DeviceErrorCodes.PairingFailed;
                }
            }
            catch (TimeoutException e)
            {
                responseDTO.ErrorCode = DeviceErrorCodes.TimedOut;
                responseDTO.ErrorDescription = e.StackTrace;
                Debug.WriteLine($"============================SubscribeToActivityCharNotificationsAsync : {e.Message}============================");
            }
            catch (Exception e)
            {
                LogHelper.Log("SubscribeToActivityCharNotificationsAsync", $"Failed : {e.Message}");
            }

            Debug.WriteLine("============================SubscribeToActivityCharNotificationsAsync completed============================");
            return responseDTO;
        }

        /// <summary>
        /// Declared without override, so the reset runs only when the call goes through a
        /// MiBandManager reference. It detaches characteristic handlers and clears pairing and read
        /// state before the base connects, so a new link starts unpaired.
        /// </summary>
        public Task ConnectToDeviceAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            Debug.WriteLine("============================ConnectToDeviceAsync called : from MiBandManager ============================");
            ResetFlags();
            return base.ConnectToDeviceAsync(cancellationToken);
        }

        /// <summary>
        /// Enables Auto heart rate scanning characteristics 
        /// </summary>
        /// <param name="minutes"></param>
        public async Task<BaseDTO> EnableAutoHeartRate(int minutes)
        {
            Debug.WriteLine($"============================EnableAutoHeartRate called : {DateTimeOffset.Now}============================");
            BaseDTO responseDTO = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };

            try
            {
                // The heart-rate characteristic is read for its current state and then written
                // with the enable command and the interval.
                var heartRateChar = await GetCharacteristicFromServiceAsync("0000180d-0000-1000-8000-00805f9b34fb", "00002a39-0000-1000-8000-00805f9b34fb");

                if (!_isPaired)
                {
                    var authResult = await Authenticate();

                    if (authResult.ErrorCode != DeviceErrorCodes.NoError)
                    {
                        Debug.WriteLine($"============================EnableAutoHeartRate auth failed============================");
                        return authResult;
                    }
                }

                Debug.WriteLine($"============================EnableAutoHeartRate : Authenticate : {_isPaired}============================");
                if (_isPaired)
                {
                    // One token covers the state read and both possible writes, so the whole
                    // sequence must finish within a single ReadTimeout.
                    CancellationTokenSource timeoutToken = new CancellationTokenSource(ReadTimeout);
                    Debug.WriteLine("============================EnableAutoHeartRate : ReadAsync : started============================");
                    var heartRateCharStateTask = heartRateChar.ReadAsync(timeoutToken.Token);
                    await HandleAwaitableTask(heartRateCharStateTask, ReadTimeout, timeoutToken);
                    Debug.WriteLine("============================EnableAutoHeartRate : ReadAsync : ended============================");

                    if (timeoutToken.IsCancellationRequested)
                    {
                        throw new TimeoutException("EnableAutoHeartRate : Check : TimedOut");
                    }

                    bool isSuccess = true;
                    var heartRateState = heartRateCharStateTask.Result;

                    // Byte 0 equal to 1 is taken to mean measurement is already on. An empty reply
                    // makes this index throw; the general handler catches it and the call returns
                    // OperationFailed.
                    bool wasHRMeasurementEnabled = heartRateState[0] == 1;
                    if (!wasHRMeasurementEnabled)
                    {
                        // Written only when needed; isSuccess stays true when nothing is written,
                        // so the interval step still runs.
                        isSuccess = await HandleAwaitableTask(heartRateChar.WriteAsync(MiBandCommands.BYTE_ENABLE_HR_CONTINUOUS_MEASUREMENT, timeoutToken.Token), ReadTimeout, timeoutToken, false, true);
                    }

                    if (isSuccess)
                    {
                        // The cast keeps only the low byte of minutes: 5 stays 5, and 300 becomes
                        // 44 (300 - 256). Both the comparison and the write use that value. The
                        // interval is written as the two-byte command { 20, minutes }, e.g. { 20,
                        // 5 }, and skipped when byte 1 of the state already equals it.
                        bool wasMinsSet = heartRateState[1] == (Byte)minutes;
                        if (!wasMinsSet)
                        {
                            isSuccess = await HandleAwaitableTask(heartRateChar.WriteAsync(new byte[] { 20, (Byte)minutes }, timeoutToken.Token), ReadTimeout, timeoutToken, false, true);
                        }
                    }

                    if (isSuccess)
                    {
                        // The timeout is checked only after every write succeeded. A write that
                        // failed because the token expired is reported as OperationFailed.
                        if (timeoutToken.IsCancellationRequested)
                        {
                            throw new TimeoutException("EnableAutoHeartRate : Enable : TimedOut");
                        }
                        Debug.WriteLine("============================EnableAutoHeartRate : Enable : success============================");
                        responseDTO.ErrorCode = DeviceErrorCodes.NoError;
                    }
                    else
                    {
                        Debug.WriteLine($"============================EnableAutoHeartRate : Enable : failed============================");
                        responseDTO.ErrorCode = DeviceErrorCodes.OperationFailed;
                    }
                }
                else
                {
                    responseDTO.ErrorCode = DeviceErrorCodes.PairingFailed;
                }
            }
            catch (TimeoutException e)
            {
                responseDTO.ErrorCode = DeviceErrorCodes.TimedOut;
                responseDTO.ErrorDescription = e.StackTrace;
                Debug.WriteLine($"============================{e.Message}============================");
            }
            catch (Exception e)
            {
                Debug.WriteLine($"============================{"EnableAutoHeartRate : Failed : " + e.Message}============================");
            }

            Debug.WriteLine("============================EnableAutoHeartRate completed============================");
            return responseDTO;
        }

        /// <summary>
        /// Enables the characteristics back to default after Auto heart rate scan switch on.
        /// </summary>
        /// <returns></returns>
        public async Task<BaseDTO> DisableAutoHeartRate()
        {            
            Debug.WriteLine($"============================DisableAutoHeartRate called : {DateTimeOffset.Now}============================");
            BaseDTO responseDTO = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };

            try
            {
                var heartRateChar = await GetCharacteristicFromServiceAsync("0000180d-0000-1000-8000-00805f9b34fb", "00002a39-0000-1000-8000-00805f9b34fb");
                                
                if (!_isPaired)
                {
                    var authResult = await Authenticate();
                    
                    if (authResult.ErrorCode != DeviceErrorCodes.NoError)
                    {
                        Debug.WriteLine($"============================DisableAutoHeartRate auth failed============================");
                        return authResult;
                    }
                }

                Debug.WriteLine($"============================DisableAutoHeartRate : Authenticate : {_isPaired}============================");
                if (_isPaired)
                {
                    // Both writes share this token, so disabling and clearing the interval must
                    // both finish within one ReadTimeout.
                    CancellationTokenSource timeoutToken = new CancellationTokenSource(ReadTimeout);

                    // Unlike EnableAutoHeartRate, this writes without reading the state first, so
                    // the disable command is sent even when measurement is already off.
                    var isSuccess = await HandleAwaitableTask(heartRateChar.WriteAsync(MiBandCommands.BYTE_DISABLE_HR_CONTINUOUS_MEASUREMENT, timeoutToken.Token), ReadTimeout, timeoutToken, false, true);
                    
                    if (isSuccess)
                    {
                        // The interval is written as 0 in the same { 20, minutes } shape used by
                        // EnableAutoHeartRate, and only after the disable command succeeded.
                        isSuccess = await HandleAwaitableTask(heartRateChar.WriteAsync(new byte[] { 20, 0 }, timeoutToken.Token), ReadTimeout, timeoutToken, false, true);
                    }

                    if (isSuccess)
                    {
                        if (timeoutToken.IsCancellationRequested)
                        {
                            throw new TimeoutException("DisableAutoHeartRate : Disable : TimedOut");
                        }
                        Debug.WriteLine("============================DisableAutoHeartRate : Disable : success============================");
                        responseDTO.ErrorCode = DeviceErrorCodes.NoError;
                    }
                    else
                    {
                        Debug.WriteLine($"============================DisableAutoHeartRate : Disable : failed============================");
                        responseDTO.ErrorCode = DeviceErrorCodes.OperationFailed;
                    }
                }
                else
                {
                    responseDTO.ErrorCode = DeviceErrorCodes.PairingFailed;
                }
            }
            catch (TimeoutException e)
            {
                responseDTO.ErrorCode = DeviceErrorCodes.TimedOut;
                responseDTO.ErrorDescription = e.StackTrace;
                Debug.WriteLine($"============================{e.Message}============================");
            }
            catch (Exception e)
            {
                LogHelper.Log("DisableAutoHeartRate", $"Failed : {e.Message}");
            }

            Debug.WriteLine("============================DisableAutoHeartRate completed============================");
            return responseDTO;
        }

        /// <summary>
        /// Authenticated with the device using the secret key
        /// </summary>
        /// <returns></returns>
        public async Task<BaseDTO> Authenticate()
        {
            LogHelper.Log("Authenticate", "Started");
            // Starts as PairingFailed, so returning early, or timing out without either flag being
            // set, reports a pairing failure.
            BaseDTO responseDTO = new BaseDTO { ErrorCode = DeviceErrorCodes.PairingFailed };
            ICharacteristic authCharacteristic = null;

            try
            {
                // Cleared first, because only the notification handler sets _isPaired again on a
                // completed handshake. The wait loop below must not see a true left over from an
                // earlier pairing.
                _isPaired = false;
                _wasPairingNeeded = false;

                // Found before the state check, so that finally can always detach the handler from
                // it, even when this call only waits on a handshake started by another caller.
                authCharacteristic = await GetCharacteristicFromServiceAsync("0000fee1-0000-1000-8000-00805f9b34fb", "00000009-0000-3512-2118-0009af100700");                

                Debug.WriteLine($"============================Pairing process : {_pairingProcess}============================");
                // _pairingProcess is 0 only when no handshake is running. If another caller is
                // already mid-handshake, this call skips the setup and just waits on the shared
                // flags below.
                if (_pairingProcess == 0)
                {
                    // Set to 1 before any write, so that the band's reply to the key request, [16,
                    // 2, 1], is accepted by the handler.
                    _pairingProcess = 1;

                    CancellationTokenSource authCancelTokenSource = new CancellationTokenSource();
                    var miBand2Service = await GetServiceAsync(new Guid("0000fee1-0000-1000-8000-00805f9b34fb"));
                    // A null service returns PairingFailed; finally still resets _pairingProcess
                    // to 0, so the next call can start again.
                    if (miBand2Service == null)
                    {
                        return responseDTO;
                    }
                                        
                    //register event
                    _pairFailed = false;
                    // _pairFailed was cleared just above so that a failure flag from an earlier
                    // attempt cannot end this wait. A null characteristic list gives up with
                    // PairingFailed.
                    IEnumerable<ICharacteristic> miBand2Characteristics = await GetCharacteristicsAsync(miBand2Service);
                    if (miBand2Characteristics == null)
                    {
                        Debug.WriteLine("============================miBand2Characteristics not found============================");
                        return responseDTO;
                    }


                    // Attached before notifications start so no reply is missed. The finally block
                    // detaches it whatever happens.
                    authCharacteristic.ValueUpdated += MiBand2Characteristic_ValueUpdated;
                    CancellationTokenSource miBandCharCancelTokenSource = new CancellationTokenSource();
                    var notifyMiBandCharTask = authCharacteristic.StartUpdatesAsync(miBandCharCancelTokenSource.Token);
                    Debug.WriteLine("============================HandleAwaitableTask called : miBand2Characteristic StartUpdatesAsync============================");

                    bool taskCompleted = await HandleAwaitableTask(notifyMiBandCharTask, 20000, miBandCharCancelTokenSource);
                    if (!taskCompleted)
                    {
                        // Only a cancelled source counts as a timeout and is reported as TimedOut;
                        // any other outcome where the task did not complete returns PairingFailed.
                        if (miBandCharCancelTokenSource.IsCancellationRequested)
                        {
                            throw new TimeoutException("notifyMiBandCharTask did not complete due to timeout");
                        }
                        Debug.WriteLine("============================notifyMiBandCharTask did not complete============================");
                        return responseDTO;
                    }
                                                            
                    // A faulted start is logged, marked handled, and ends with PairingFailed.
                    if (notifyMiBandCharTask.IsFaulted)
                    {
                        notifyMiBandCharTask.Exception.Handle((exception) =>
                        {
                            LogHelper.Log("Authenticate", $"Pairing Failure (Other): {exception.Message}");
                            return true;
                        });
                        return responseDTO;
                    }

                    Debug.WriteLine($"============================{authCharacteristic?.Name}: Notification Started============================");

                    CancellationTokenSource timeoutToken = new CancellationTokenSource(ReadTimeout);
                    // Requests a random key from the band. From here the handshake runs inside
                    // MiBand2Characteristic_ValueUpdated, which answers each notification with the
                    // next step.
                    var isSuccess = await HandleAwaitableTask(authCharacteristic.WriteAsync(MiBandCommands.BYTE_AUTH_KEY_REQ_COMMAND, timeoutToken.Token), ReadTimeout, timeoutToken, false, true);
                    Debug.WriteLine($"============================MiBand2Characteristic WRITE BYTE_SECRET_KEY: {isSuccess}============================");
                    // Raised as a plain Exception, so the general handler reports OperationFailed
                    // rather than TimedOut.
                    if (timeoutToken.IsCancellationRequested)
                    {
                        throw new Exception("MiBand2Characteristic WRITE BYTE_SECRET_KEY: TimedOut");
                    }                    
                }

                //Await pairing completion
                CancellationTokenSource pairingWaitToken = new CancellationTokenSource(BleConstants.PAIRING_TIMEOUT);
                // Volatile.Read makes every pass read the shared flags fresh, so a value set by
                // the handler on another thread is seen.
                Task pairingTask = Task.Run(() =>
                {
                    // This busy loop holds a thread-pool thread at full load until the handler
                    // sets one of the flags, or until its own 20-second limit has passed.
                    while (!pairingWaitToken.IsCancellationRequested && !Volatile.Read(ref _isPaired) && !Volatile.Read(ref _pairFailed))
                    {
                    }
                });

                Debug.WriteLine("============================HandleAwaitableTask called : pairingTask============================");
                // Bounded by the same PAIRING_TIMEOUT. If it expires with neither flag set, the
                // result stays PairingFailed.
                await HandleAwaitableTask(pairingTask, BleConstants.PAIRING_TIMEOUT);

                // _pairFailed is checked before _isPaired: an unrecognised reply ends the attempt
                // as PairingFailed and clears _isPaired.
                if (_pairFailed)
                {
                    _isPaired = false;
                    LogHelper.Log("Authenticate", $"Completed with success: failed");
                    return responseDTO;
                }

                LogHelper.Log("Authenticate", $"Completed with success: {_isPaired}");
                // NoError is returned only if the handler set _isPaired; every other exit keeps
                // PairingFailed or the error code set by a catch block.
                if (_isPaired)
                {
                    responseDTO.ErrorCode = DeviceErrorCodes.NoError;
                }
            }
            catch (TimeoutException e)
            {
                _isPaired = false;
                responseDTO.ErrorCode = DeviceErrorCodes.TimedOut;
                responseDTO.ErrorDescription = e.StackTrace;
                Debug.WriteLine($"============================Authenticate : {e.Message}============================");
            }
            catch (Exception e)
            {
                responseDTO.ErrorCode = DeviceErrorCodes.OperationFailed;
                LogHelper.Log("Authenticate", $"Failed : {e.Message}");
            }
            finally
            {
                if (authCharacteristic != null)
                {
                    authCharacteristic.ValueUpdated -= MiBand2Characteristic_ValueUpdated;
                }
                // Reset on every exit, including exceptions, so the next call starts a fresh
                // handshake instead of only waiting.
                _pairingProcess = 0;
            }

            Debug.WriteLine("============================Authenticate completed============================");
            return responseDTO;
        }

        /// <summary>
        /// Notifies device with alert text.
        /// </summary>
        /// <param name="messageText"></param>
        /// <param name="alertCategory"></param>
        /// <param name="vibrationDuration"></param>
        /// <param name="pauseDuration"></param>
        /// <param name="alertRepeatCount"></param>
        /// <returns></returns>
        public override async Task<BaseDTO> SendNotificationToDevice(string messageText = "", AlertCategory alertCategory = AlertCategory.SMS, int vibrationDuration = 2000, int pauseDuration = 0, int alertRepeatCount = 1, int badgeCount = 1)
        {
            // Starts as DeviceNotFound. That code is also returned when this call's pairing had to
            // rewrite the secret key, because _wasPairingNeeded then stops anything from being
            // sent.
            BaseDTO responseDTO = new BaseDTO { ErrorCode = DeviceErrorCodes.DeviceNotFound };

            try
            {
                // Cleared here so that only a key rewrite during this call's own Authenticate
                // blocks sending.
                _wasPairingNeeded = false;

                if (!_isPaired)
                {
                    var authResult = await Authenticate();

                    if (authResult.ErrorCode != DeviceErrorCodes.NoError)
                    {
                        Debug.WriteLine($"============================SendNotificationToDevice auth failed============================");
                        return authResult;
                    }
                }

                Debug.WriteLine($"============================SendNotificationToDevice : Authenticate : {_isPaired}============================");
                if (_isPaired)
                {
                    if (!_wasPairingNeeded)
                    {
                        // Vibration goes first, and the text is sent only if it succeeded; the
                        // text result then replaces the vibration result. alertRepeatCount is cast
                        // to byte, so 257 becomes 1.
                        responseDTO = await SendVibrationToDevice(vibrationDuration, pauseDuration, (byte)alertRepeatCount);
                        if (responseDTO.ErrorCode == DeviceErrorCodes.NoError)
                        {
                            responseDTO = await SendTextToDevice(alertCategory, messageText, badgeCount);
                        }
                    }
                }
            }
            catch (TimeoutException e)
            {
                responseDTO.ErrorCode = DeviceErrorCodes.TimedOut;
                responseDTO.ErrorDescription = e.StackTrace;
                Debug.WriteLine($"============================{e.Message}============================");
            }
            catch (Exception e)
            {
                responseDTO.ErrorCode = DeviceErrorCodes.OperationFailed;
                Debug.WriteLine($"============================{e.Message}============================");
            }
            Debug.WriteLine("============================SendNotificationToDevice completed============================");
            return responseDTO;
        }


        /// <summary>
        /// Handles the entire process of firmware update.
        /// </summary>
        /// <returns></returns>
        public override async Task<BaseDTO> UpdateDeviceFirmware()
        {
            Debug.WriteLine("============================UpdateDeviceFirmware | Called============================");
            BaseDTO responseDTO = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };

            try
            {
                // The software version characteristic is read after pairing to decide whether an
                // upload is needed.
                var swVersionChar = await GetCharacteristicFromServiceAsync("0000180a-0000-1000-8000-00805f9b34fb", "00002a28-0000-1000-8000-00805f9b34fb");

                if (!_isPaired)
                {
                    var authResult = await Authenticate();

                    if (authResult.ErrorCode != DeviceErrorCodes.NoError)
                    {
                        Debug.WriteLine($"============================UpdateDeviceFirmware auth failed============================");
                        return authResult;
                    }
                }

                Debug.WriteLine($"============================UpdateDeviceFirmware : Authenticate : {_isPaired}============================");
                if (_isPaired)
                {
                    // This read passes no token and does not go through HandleAwaitableTask, so it
                    // has no ReadTimeout; StringValue then holds the version text.
                    await swVersionChar.ReadAsync();

                    Debug.WriteLine($"============================Firmware version: {swVersionChar.StringValue}============================");
                    // Only an exact match with this version string counts as up to date and
                    // returns NoError without an upload.
                    if (swVersionChar.StringValue == "V1.0.1.81")
                    {
                        responseDTO.ErrorCode = DeviceErrorCodes.NoError;
                    }
                    else
                    {
                        // Any other version starts the upload. Exceptions that StartFirmwareUpdate
                        // rethrows reach the handlers below: a timeout becomes TimedOut, anything
                        // else stays OperationFailed.
                        responseDTO = await StartFirmwareUpdate();
                    }
                }
                else
                {
                    responseDTO.ErrorCode = DeviceErrorCodes.PairingFailed;
                }
            }
            catch (TimeoutException e)
            {
                Debug.WriteLine($"UpdateDeviceFirmware | TimedOut | {e.Message}");
                responseDTO.ErrorCode = DeviceErrorCodes.TimedOut;
                responseDTO.ErrorDescription = e.StackTrace;
            }
            catch (Exception e)
            {
                Debug.WriteLine($"UpdateDeviceFirmware | Failed with: {e.Message}");
            }
            finally
            {
                // Always returns the status to Idle, so the state the notification handler left
                // does not carry into the next update.
                _firmwareStatus = FirmwareStatus.Idle;
            }

            Debug.WriteLine("============================UpdateDeviceFirmware completed============================");
            return responseDTO;
        }

        public override void DeviceConnectionLost()
        {
            LogHelper.Log("DeviceConnectionLost", "Started");
            Debug.WriteLine("============================DeviceConnectionLost : !!!Miband connection lost!!!============================");

            // The pairing state is cleared so the next operation runs a new handshake.
            // Characteristic handlers and read flags are cleared later by ResetFlags on the next
            // ConnectToDeviceAsync.
            _pairingProcess = 0;
            _pairFailed = false;
            _isPaired = false;

            DeviceDisconnected();
            LogHelper.Log("DeviceConnectionLost", "Ended");
        }

        public override void DeviceDisconnected()
        {
            Debug.WriteLine("============================DeviceDisconnected : !!!Miband disconnected!!!============================");
            // Only the device reference is cleared here. When this is called directly rather than
            // through DeviceConnectionLost, the pairing flags keep their values until ResetFlags
            // runs.
            BleDevice = null;
        }

        protected override void ResetFlags()
        {
            Debug.WriteLine("============================ResetFlags called============================");

            // Handlers are detached before the references are dropped, so an old characteristic
            // object can no longer feed the data and fetch handlers.
            if (this._activityDataCharacteristic != null)
            {
                this._activityDataCharacteristic.ValueUpdated -= DataCharacteristic_ValueUpdated;
                this._activityDataCharacteristic = null;
            }

            if (this._activityFetchCharacteristic != null)
            {
                this._activityFetchCharacteristic.ValueUpdated -= FetchCharacteristic_ValueUpdated;
                this._activityFetchCharacteristic = null;
            }       
            this._isPaired = false;
            this._pairFailed = false;
            this._wasPairingNeeded = false;
            this._allFetchCompleted = false;
            this._isActivityDataCharacteristicUpdatesOn = false;
            this._isActivityFetchCharacteristicUpdatesOn = false;
            this._isAutoHRCharacteristicUpdatesOn = false;
            this._pairingProcess = 0;
            // Back to 255, so the first packet of the next fetch must carry counter 0.
            this.lastPacketCounter = (byte)Convert.ToSByte(-1);
            // A new list replaces the old one instead of clearing it.
            this._observationList = new List<DeviceObservationModel>();
            this._observationType = ObservationType.All;
        }
               
        /// <summary>
        /// async void, so no caller can await or catch anything from it.
        /// SubscribeToActivityCharNotificationsAsync catches its own exceptions and reports through
        /// its return value, which is ignored here.
        /// </summary>
        protected override async void AutoConnectedToDevice(IDevice device)
        {
            LogHelper.Log("AutoConnectedToDevice", "Called");
            // Subscribes only when something listens to ActivityCharacteristicUpdated, then raises
            // it once with null args as a connection signal, whatever the subscription result.
            if (ActivityCharacteristicUpdated != null)
            {
                await SubscribeToActivityCharNotificationsAsync();
                ActivityCharacteristicUpdated.Invoke(this, null);
            }
            LogHelper.Log("AutoConnectedToDevice", "Ended");
        }

        /// <summary>
        /// Reads Observations from the device
        /// </summary>
        /// <param name="observationType">Observation Type</param>
        /// <param name="sequenceNo">Last read sequence number.</param>
        /// <param name="lastReadingDataTime">Last Reading Date and Time.</param>
        /// <returns></returns>
        protected override async Task<DeviceObservationDTO> ReadDataAsync(ObservationType observationType, long sequenceNo, DateTimeOffset lastReadingDataTime)
        {
            Debug.WriteLine($"============================ReadDataAsync called for: {lastReadingDataTime} | {observationType}============================");
            LogHelper.Log("ReadDataAsync", "Called");
            // Stored first because it serves as the start date in the fetch request and as the
            // lower bound below which the data handler drops readings.
            _initialDateTimeOffset = lastReadingDataTime;

            DeviceObservationDTO observationData = new DeviceObservationDTO();

            try
            {
                // Remembered so the data handler can tag records and, for a Steps-only read, drop
                // records that hold just a heart rate.
                _observationType = observationType;

                if (!_isPaired)
                {
                    var authResult = await Authenticate();

                    if (authResult.ErrorCode != DeviceErrorCodes.NoError)
                    {
                        observationData.ErrorCode = authResult.ErrorCode;
                        Debug.WriteLine($"============================ReadDataAsync auth failed============================");
                        return observationData;
                    }
                }

                Debug.WriteLine($"============================ReadDataAsync : Authenticate : {_isPaired}============================");
                if (_isPaired)
                {
                    // Readings come from the service holding both activity characteristics. If the
                    // service or its characteristic list is null, nothing is fetched and the
                    // result keeps its initial error code.
                    var miBandService = await GetServiceAsync(new Guid("0000fee0-0000-1000-8000-00805f9b34fb"));
                    if (miBandService != null)
                    {
                        var miBandCharacteristics = await GetCharacteristicsAsync(miBandService);
                        if (miBandCharacteristics != null)
                        {
                            // Every characteristic of the service is checked, and the data and
                            // fetch characteristics are picked by lower-case id with their
                            // handlers re-attached. Either may stay null, and
                            // StartActivityReadAsync then returns false.
                            foreach (var miBandCharacteristic in miBandCharacteristics)
                            {
                                string miBandCharacteristicString = miBandCharacteristic.Id.ToString().ToLower();
                                if (miBandCharacteristicString.Equals("00000005-0000-3512-2118-0009af100700"))
                                {
                                    // The previous characteristic's handler is detached before
                                    // replacing it, so repeated reads never leave two handlers
                                    // feeding the same list.
                                    if (this._activityDataCharacteristic != null)
                                    {
                                        this._activityDataCharacteristic.ValueUpdated -= DataCharacteristic_ValueUpdated;
                                    }
                                    this._activityDataCharacteristic = miBandCharacteristic;                                    
                                    _activityDataCharacteristic.ValueUpdated += DataCharacteristic_ValueUpdated;
                                    Debug.WriteLine("============================ActivityDataCharacteristic found============================");
                                    LogHelper.Log("ReadDataAsync", "ActivityDataCharacteristic found");
                                }
                                else if (miBandCharacteristicString.Equals("00000004-0000-3512-2118-0009af100700"))
                                {
                                    if (this._activityFetchCharacteristic != null)
                                    {
                                        this._activityFetchCharacteristic.ValueUpdated -= FetchCharacteristic_ValueUpdated;
                                    }
                                    this._activityFetchCharacteristic = miBandCharacteristic;
                                    _activityFetchCharacteristic.ValueUpdated += FetchCharacteristic_ValueUpdated;
                                    Debug.WriteLine("============================ActivityFetchCharacteristic found============================");
                                    LogHelper.Log("ReadDataAsync", "ActivityFetchCharacteristic found");
                                }
                            }

                            // For a single type, the first finish reply must end the read, so the
                            // flag is set now. For All or Multiple it stays false, and the fetch
                            // handler requests steps after the heart-rate fetch.
                            if (observationType != ObservationType.All && observationType != ObservationType.Multiple)
                            {
                                _allFetchCompleted = true;
                            }

                            var isSuccess = await StartActivityReadAsync(observationType);
                            if (!isSuccess)
                            {
                                Debug.WriteLine($"============================StartActivityReadAsync failed============================");
                                LogHelper.Log("ReadDataAsync", "StartActivityReadAsync failed");
                                observationData.ErrorCode = DeviceErrorCodes.OperationFailed;
                                return observationData;
                            }
                            Debug.WriteLine($"============================StartActivityReadAsync success for: {observationType.ToString()}============================");
                            TimeSpan elapsedDuration = TimeSpan.FromMilliseconds(0);
                            DateTime startTime = DateTime.Now;

                            // Busy-waits on a pool thread while the device is connected and
                            // _isReading holds. Before the first valid data packet
                            // (_readingStarted false), the wait is bounded by ReadTimeout; after
                            // that it lasts until the fetch handler clears _isReading or the link
                            // drops. With a ReadTimeout of 10000 and no packets, it stops once
                            // elapsedDuration passes 10000 ms.
                            await Task.Run(() =>
                            {
                                while (IsDeviceConnected && _isReading && (_readingStarted || elapsedDuration.TotalMilliseconds < ReadTimeout))
                                {
                                    elapsedDuration = DateTime.Now - startTime;
                                }
                            });
                            Debug.WriteLine($"============================Still reading: {_isReading} | Device connected: {IsDeviceConnected}============================");

                            // Checked before _readSuccess, so a link that drops mid-read reports
                            // DeviceDisconnected even if some readings were already parsed.
                            if (_isReading && !IsDeviceConnected)
                            {
                                //Stop command can not be sent.                                
                                observationData.ErrorCode = DeviceErrorCodes.DeviceDisconnected;
                            }

                            else if (_readSuccess)
                            {
                                if (_observationType == ObservationType.All || _observationType == ObservationType.Multiple)
                                {
                                    // Only combined reads hold both manual heart-rate readings and
                                    // per-minute records, so only they need merging; a single-type
                                    // read returns its list as parsed.
                                    _observationList = MergeManualAndAutoHRMeasurements(_observationList);
                                }

                                // ToList copies the list, because the finally block clears
                                // _observationList before the caller sees the result.
                                observationData.DeviceObservations = _observationList.ToList();
                                observationData.ErrorCode = DeviceErrorCodes.NoError;
                                // This is the time of the last per-minute record parsed, or one
                                // minute before the requested start if the band sent its start
                                // date but no records.
                                observationData.DeviceDateTimeOffset = _lastReadingDateTimeOffset;
                                LogHelper.Log("ReadDataAsync", $"Completed success: {_lastReadingDateTimeOffset}");
                            }
                            else
                            {
                                // Past ReadTimeout without success is treated as a timeout. A read
                                // that ended early, such as a failed steps request or an
                                // unexpected finish reply, is OperationFailed.
                                if (elapsedDuration.TotalMilliseconds > ReadTimeout)
                                {
                                    throw new TimeoutException("ReadDataAsync : TimedOut");
                                }
                                observationData.ErrorCode = DeviceErrorCodes.OperationFailed;
                                LogHelper.Log("ReadDataAsync", "Completed failed");
                            }
                        }
                    }                    
                }
                else
                {
                    // Reached only if Authenticate returned NoError while _isPaired is false. The
                    // early return still passes through finally.
                    _isReading = false;
                    observationData.ErrorCode = DeviceErrorCodes.PairingFailed;
                    Debug.WriteLine($"============================ReadDataAsync pair failed============================");
                    return observationData;
                }
            }
            catch (TimeoutException e)
            {
                Debug.WriteLine($"ReadDataAsync | TimedOut | {e.Message}");
                observationData.ErrorCode = DeviceErrorCodes.TimedOut;
                observationData.ErrorDescription = e.StackTrace;
            }
            catch (Exception e)
            {                
                Debug.WriteLine($"============================ReadDataAsync | Exception: {e.Message} | {e.StackTrace}============================");
                LogHelper.Log("ReadDataAsync", "Exception: " + e.Message);
                observationData.ErrorCode = DeviceErrorCodes.OperationFailed;
            }
            finally
            {
                // Clears the shared read state whatever the outcome, so the next ReadDataAsync
                // starts with _allFetchCompleted false, _readSuccess false and an empty list.
                _isReading = false;
                _readingStarted = false;
                _allFetchCompleted = false;
                _readSuccess = false;
                _lastReadingDateTimeOffset = default(DateTimeOffset);
                _isActivityDataCharacteristicUpdatesOn = false;
                _isActivityDataCharacteristicUpdatesOn = false;
                _observationList.Clear();
            }

            Debug.WriteLine("============================ReadDataAsync completed============================");
            return observationData;
        }
        #region Private methods

        /// <summary>
        /// Has no pairing check of its own; SendNotificationToDevice authenticates before calling
        /// it. A timeout is thrown to that caller rather than caught here.
        /// </summary>
        private async Task<BaseDTO> SendVibrationToDevice(int vibration, int pause, byte repeat)
        {
            Debug.WriteLine("============================SendVibrationToDevice called============================");
            BaseDTO responseDTO = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };

            var alertChar = await GetCharacteristicFromServiceAsync("00001802-0000-1000-8000-00805f9b34fb", "00002a06-0000-1000-8000-00805f9b34fb");

            #region Start Vibration
            // A single token covers both writes, so starting and configuring the alert must finish
            // within one ReadTimeout.
            CancellationTokenSource timeoutToken = new CancellationTokenSource(ReadTimeout);
            // Writes the single byte 30 first; the result is only logged.
            var isSuccess = await HandleAwaitableTask(alertChar.WriteAsync(
                new byte[] { 30 }, timeoutToken.Token), ReadTimeout, timeoutToken, false, true);
            Debug.WriteLine($"============================ImmediateAlertCharacteristic Start Vibration: {isSuccess}============================");

            if (timeoutToken.IsCancellationRequested)
            {
                throw new TimeoutException("SendVibrationToDevice Start Vibration : TimedOut");
            }
            #endregion

            #region Stop Vibration
            // Six bytes: 255 (the sbyte -1 cast to byte), then vibration and pause as low byte
            // first 16-bit values, then repeat. Vibration 2000 (0x07D0), pause 0 and repeat 1 give
            // { 255, 0xD0, 0x07, 0, 0, 1 }; values above 65535 lose their higher bits.
            isSuccess = await HandleAwaitableTask(alertChar.WriteAsync(
                new byte[] {
                    (byte)Convert.ToSByte(-1),
                    (byte) (vibration & 0xff),
                    (byte) (vibration >> 8 & 0xff),
                    (byte)(pause & 0xff),
                    (byte) (pause >> 8 & 0xff),
                    repeat
                }, timeoutToken.Token), ReadTimeout, timeoutToken, false, true);

            Debug.WriteLine($"============================ImmediateAlertCharacteristic Stop Vibration: {isSuccess}============================");

            if (timeoutToken.IsCancellationRequested)
            {
                throw new TimeoutException("ImmediateAlertCharacteristic Stop Vibration : TimedOut");
            }
            #endregion

            // Only the second write's result decides the outcome.
            if (isSuccess)
            {
                responseDTO.ErrorCode = DeviceErrorCodes.NoError;
            }

            return responseDTO;
        }

        private async Task<BaseDTO> SendTextToDevice(AlertCategory alertCategory, string messageText, int badgeCount)
        {
            Debug.WriteLine("============================SendTextToDevice called============================");
            BaseDTO responseDTO = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };

            var alertChar = await GetCharacteristicFromServiceAsync("00001811-0000-1000-8000-00805f9b34fb", "00002a46-0000-1000-8000-00805f9b34fb");
            // isSuccess starts false, so a loop that writes no chunk leaves OperationFailed.
            bool isSuccess = false;
            CancellationTokenSource timeoutToken = new CancellationTokenSource(ReadTimeout);
            // Texts of 0 to 17 characters go in one write. messageText?.Length < 18 is false for
            // null, so a null message takes the chunk branch, where messageText.Length throws;
            // SendNotificationToDevice catches that as OperationFailed.
            if (messageText?.Length < 18)
            {
                isSuccess = await HandleAwaitableTask(alertChar.WriteAsync(GetNotificationCommand(alertCategory, messageText, badgeCount), timeoutToken.Token), ReadTimeout, timeoutToken, false, true);

                Debug.WriteLine($"============================NewAlertCharacteristic Send Alert: {isSuccess}============================");
            }
            else
            {
                // Example: 40 characters gives 40 / 18 = 2, plus 1 for the remainder of 4, so
                // three writes of 18, 18 and 4 characters. Exactly 18 gives one write of 18.
                int numChunks = messageText.Length / 18;

                if (messageText.Length % 18 > 0)
                {
                    ++numChunks;
                }

                // Stops early once the token cancels. isSuccess reflects only the last chunk
                // written, and every chunk repeats the category and badge count.
                for (int i = 0; i < numChunks && !timeoutToken.IsCancellationRequested; ++i)
                {
                    int offset = i * 18;
                    int restLength = messageText.Length - offset;
                    // Math.Min keeps the last Substring inside the string: for 40 characters,
                    // offset 36 leaves 4.
                    isSuccess = await HandleAwaitableTask(alertChar.WriteAsync(GetNotificationCommand(alertCategory, messageText.Substring(offset, Math.Min(18, restLength)), badgeCount), timeoutToken.Token), ReadTimeout, timeoutToken, false, true);

                    Debug.WriteLine($"============================NewAlertCharacteristic Send Alert {i}: {isSuccess}============================");
                }
            }

            // Checked after the loop, so cancelling during any chunk is reported as a timeout
            // instead of using the last chunk's result.
            if (timeoutToken.IsCancellationRequested)
            {
                throw new TimeoutException("SendTextToDevice : TimedOut");
            }
            
            if (isSuccess)
            {
                responseDTO.ErrorCode = DeviceErrorCodes.NoError;
            }

            return responseDTO;
        }

        private byte[] GetNotificationCommand(AlertCategory alertCategory, string messageText, int badgeCount)
        {
            // Always 100 bytes: byte 0 is the category, byte 1 the badge count, and the UTF-8 text
            // starts at byte 2, with zeros after it. Callers pass at most 18 characters, and even
            // 18 four-byte characters need only 72 of the 98 bytes left.
            byte[] data = new byte[100];
            data[0] = Conversions.Uint8ToByte((int)alertCategory);
            data[1] = Conversions.Uint8ToByte(badgeCount);
            // Blank or whitespace-only text sends just the category and badge count, followed by
            // zeros.
            if (!string.IsNullOrWhiteSpace(messageText))
            {
                // Get the bytes of the string
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(messageText);
                int t = 2;

                foreach (byte outputByte in bytes)
                {
                    data[t++] = outputByte;
                }
            }
            return data;
        }

        private void ActivityChar_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            Debug.WriteLine("============================ActivityChar_ValueUpdated invoked============================");
            // Forwards the characteristic's sender and args unchanged to listeners of
            // ActivityCharacteristicUpdated.
            ActivityCharacteristicUpdated?.Invoke(sender, e);
        }

        /// <summary>
        /// Merges observations into one.
        /// </summary>
        /// <param name="deviceObservations"></param>
        /// <returns></returns>
        private List<DeviceObservationModel> MergeManualAndAutoHRMeasurements(List<DeviceObservationModel> deviceObservations)
        {
            // Heart-rate readings are dropped when any other reading has exactly the same
            // timestamp; otherwise they are kept and retagged Multiple. For example, a reading at
            // 10:05:00 beside a per-minute record at 10:05:00 is dropped, while one at 10:05:30 is
            // kept. All other readings pass through in order.
            List<DeviceObservationModel> mergedList = new List<DeviceObservationModel>();

            foreach (var observation in deviceObservations)
            {
                if (observation.ObservationType == ObservationType.HeartRate)
                {
                    // Exists checks the whole input list each time, so the cost grows with the
                    // square of the number of readings; matching needs equal ObservationDateTime
                    // values.
                    bool match = deviceObservations.Exists(x => x.ObservationDateTime == observation.ObservationDateTime && x.ObservationType != ObservationType.HeartRate);

                    if (!match)
                    {
                        var tempObservation = observation;
                        tempObservation.ObservationType = ObservationType.Multiple;
                        mergedList.Add(tempObservation);
                    }
                }
                else
                {
                    mergedList.Add(observation);
                }
            }
            return mergedList;
        }

        /// <summary>
        /// Get Readings from the device
        /// </summary>
        /// <param name="observationType">Observation Type - set to all</param>
        /// <returns></returns>
        private async Task<bool> StartActivityReadAsync(ObservationType observationType)
        {
            Debug.WriteLine($"============================StartActivityReadAsync called : for {observationType.ToString()}============================");
            LogHelper.Log("StartActivityReadAsync", $"Started for: {observationType.ToString()}");

            #region Observations
            if (_activityFetchCharacteristic != null && _activityDataCharacteristic != null) //The user might disconnect after authentication
            {
                // Back to 255 for every request, so the packets of each fetch, including a chained
                // steps fetch, must restart at counter 0.
                lastPacketCounter = (byte)Convert.ToSByte(-1);

                // Fetch notifications are started once per connection and remembered in the flag;
                // ResetFlags clears it on the next connect.
                if (!_isActivityFetchCharacteristicUpdatesOn)
                {
                    CancellationTokenSource activityCharCancelTokenSource = new CancellationTokenSource();
                    var notifyActivityCharTask = _activityFetchCharacteristic.StartUpdatesAsync(activityCharCancelTokenSource.Token);
                    Debug.WriteLine("============================HandleAwaitableTask called : _activityFetchCharacteristic StartUpdatesAsync============================");

                    bool taskCompleted = await HandleAwaitableTask(notifyActivityCharTask, 20000, activityCharCancelTokenSource);
                    if (!taskCompleted)
                    {
                        Debug.WriteLine($"============================notifyActivityCharTask for fetch did not complete============================");
                        return false;                        
                    }

                    if (notifyActivityCharTask.IsFaulted)
                    {
                        notifyActivityCharTask.Exception.Handle((exception) =>
                        {
                            Debug.WriteLine($"============================ActivityFetchCharacteristic notification failed: {exception.Message}============================");
                            return true;
                        });
                        return false;
                    }
                    Debug.WriteLine("============================ActivityFetchCharacteristic notification started successfully============================");
                    _isActivityFetchCharacteristicUpdatesOn = true;
                }

                Debug.WriteLine($"============================StartActivityReadAsync starting to write to activityFetchCharacteristic============================");
                bool isSuccess = false;

                CancellationTokenSource timeoutToken = new CancellationTokenSource(ReadTimeout);

                // All and Multiple begin with the heart-rate fetch;
                // FetchCharacteristic_ValueUpdated requests steps afterwards.
                if (observationType == ObservationType.All || observationType == ObservationType.Multiple)
                {
                    // Set before writing, so that packets arriving after the request are parsed as
                    // 6-byte heart-rate records.
                    _currentObservationType = ObservationType.HeartRate;
                    var writeTask = _activityFetchCharacteristic.WriteAsync(GetTimeBytesWithCommand(_initialDateTimeOffset, MiBandCommands.BYTE_ACTIVITY_DATA_HR_ACTIVTY_COMMAND), timeoutToken.Token);
                    isSuccess = await HandleAwaitableTask(writeTask, ReadTimeout, timeoutToken, false, true);
                    Debug.WriteLine($"============================Write command to get Manual HeartRate readings (All): {isSuccess}============================");
                }
                else
                {
                    // Types other than HeartRate and Steps write nothing, so isSuccess stays false
                    // and the method returns false.
                    if (observationType == ObservationType.HeartRate)
                    {
                        _currentObservationType = ObservationType.HeartRate;
                        var writeTask = _activityFetchCharacteristic.WriteAsync(GetTimeBytesWithCommand(_initialDateTimeOffset, MiBandCommands.BYTE_ACTIVITY_DATA_HR_ACTIVTY_COMMAND), timeoutToken.Token);
                        isSuccess = await HandleAwaitableTask(writeTask, ReadTimeout, timeoutToken, false, true);
                        Debug.WriteLine($"============================Write command to get Manual HeartRate readings: {isSuccess}============================");
                    }
                    else if (observationType == ObservationType.Steps)
                    {
                        // Steps switches the data handler to 4-byte per-minute records carrying
                        // both steps and heart rate.
                        _currentObservationType = ObservationType.Multiple;
                        var writeTask = _activityFetchCharacteristic.WriteAsync(GetTimeBytesWithCommand(_initialDateTimeOffset, MiBandCommands.BYTE_ACTIVITY_DATA_ACTIVTY_COMMAND), timeoutToken.Token);
                        isSuccess = await HandleAwaitableTask(writeTask, ReadTimeout, timeoutToken, false, true);
                        Debug.WriteLine($"============================Write command to get per minute heart rate and steps data (Activity data): {isSuccess}============================");
                    }
                }
                // The timeout is thrown rather than returned; the fetch handler catches it when it
                // requests steps, and ReadDataAsync catches it otherwise.
                if (timeoutToken.IsCancellationRequested)
                {
                    Debug.WriteLine($"============================StartActivityReadAsync Write command Failed ({observationType.ToString()}) : TimedOut============================");
                    throw new TimeoutException($"StartActivityReadAsync Write command Failed({observationType.ToString()}) : TimedOut");
                }

                if (isSuccess)
                {
                    // Data notifications are started only after the start-date request succeeded
                    // and a one-second pause, and before the fetch command that makes the band
                    // send packets.
                    await Task.Delay(1000);
                    if (!_isActivityDataCharacteristicUpdatesOn)
                    {                    
                        CancellationTokenSource activityCharCancelTokenSource = new CancellationTokenSource();
                        var notifyActivityCharTask = _activityDataCharacteristic.StartUpdatesAsync(activityCharCancelTokenSource.Token);
                        Debug.WriteLine("============================HandleAwaitableTask called : _activityDataCharacteristic StartUpdatesAsync============================");

                        bool taskCompleted = await HandleAwaitableTask(notifyActivityCharTask, 20000, activityCharCancelTokenSource);
                        if (!taskCompleted)
                        {
                            Debug.WriteLine($"============================notifyActivityCharTask for data did not complete============================");
                            return false;
                        }

                        if (notifyActivityCharTask.IsFaulted)
                        {
                            notifyActivityCharTask.Exception.Handle((exception) =>
                            {
                                Debug.WriteLine($"============================ActivityDataCharacteristic notification failed: {exception.Message}============================");
                                return true;
                            });
                            return false;
                        }
                        Debug.WriteLine("============================ActivityDataCharacteristic notification started successfully============================");
                        _isActivityDataCharacteristicUpdatesOn = true;
                    }
                    
                    // A new token gives the fetch command its own ReadTimeout, separate from the
                    // start-date write and the notification start.
                    timeoutToken = new CancellationTokenSource(ReadTimeout);
                    // This one-byte command makes the band stream packets to the data
                    // characteristic, followed by a finish reply on the fetch characteristic.
                    var pubTask = _activityFetchCharacteristic.WriteAsync(new byte[] { MiBandCommands.BYTE_FETCH_DATA_COMMAND }, timeoutToken.Token);
                    isSuccess = await HandleAwaitableTask(pubTask, ReadTimeout, timeoutToken, false, true);
                    
                    Debug.WriteLine($"============================FetchCharacteristic fetch command write: {isSuccess} | observationType: {observationType.ToString()}============================");
                    LogHelper.Log("StartActivityReadAsync", $"Completed for: {observationType.ToString()} with status: {isSuccess}");

                    if (timeoutToken.IsCancellationRequested)
                    {
                        Debug.WriteLine($"============================StartActivityReadAsync Write BYTE_FETCH_DATA_COMMAND Failed ({observationType.ToString()}) : TimedOut============================");
                        throw new TimeoutException($"StartActivityReadAsync Write BYTE_FETCH_DATA_COMMAND Failed({observationType.ToString()}) : TimedOut");
                    }

                    Debug.WriteLine("============================StartActivityReadAsync completed============================");
                    return isSuccess;
                }
            }
            #endregion

            Debug.WriteLine("============================StartActivityReadAsync false============================");
            return false;
        }

        /// <summary>
        /// Fetch Characteristic updated event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void FetchCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // Everything is inside try because this is an async void handler; an exception
            // escaping it could not be caught by any caller.
            try
            {
                if (e.Characteristic != null)
                {
                    if (e.Characteristic.Value != null)
                    {
                        // Only 15-byte and 3-byte values are handled. Anything else is logged and
                        // changes no state.
                        if (e.Characteristic.Value.Length == 15)
                        {
                            //This should be the response to the activity fetch request
                            if (e.Characteristic.Value.Take(3).SequenceEqual(MiBandCommands.BYTE_RESPONSE_ACTIVITY_DATA_START_DATE_SUCCESS))
                            {
                                byte[] dateBytes = new byte[8];
                                // Bytes 7 to 14 of the reply are decoded as the band's start date.
                                // The data handler stamps the first per-minute record with it and
                                // each later record one minute after the previous.
                                Array.Copy(e.Characteristic.Value, 7, dateBytes, 0, 8);
                                _currentDateTimeOffset = Conversions.TimeByteToDateTimeOffset(dateBytes);
                                // Set to one minute before the requested start, so a fetch that
                                // yields no per-minute records still returns a time just below the
                                // start.
                                _lastReadingDateTimeOffset = _initialDateTimeOffset.AddMinutes(-1);
                                Debug.WriteLine($"============================Start date for fetch | DateTime: {_currentDateTimeOffset.ToString()} offset: {dateBytes[7]}============================");                                
                            }
                            else
                            {
                                Debug.WriteLine($"============================Fetch Characteristics START_DATE failed============================");
                            }
                        }
                        else if (e.Characteristic.Value.Length == 3)
                        {    
                            // Either accepted finish reply counts: one for the activity fetch and
                            // one for the heart-rate fetch.
                            if (e.Characteristic.Value.SequenceEqual(MiBandCommands.BYTE_RESPONSE_ACTIVITY_FINISH_SUCCESS) ||
                                e.Characteristic.Value.SequenceEqual(MiBandCommands.BYTE_RESPONSE_HR_FINISH_SUCCESS))
                            {
                                var justForPrint = string.Empty;
                                foreach (byte byteValue in e.Characteristic.Value)
                                {
                                    justForPrint += $"{byteValue & 0xff} | ";
                                }

                                Debug.WriteLine($"============================Activity fetch completed | bytes: {justForPrint}============================");
                                Debug.WriteLine($"============================Activity fetch completed | _readSuccess: {_readSuccess} | _allFetchCompleted: {_allFetchCompleted}============================");

                                //We are done reading, either get the Steps or just notify that we are done with _readSuccess 
                                if (!_allFetchCompleted)
                                {
                                    Debug.WriteLine($"============================Now fetching steps============================");
                                    bool readResult = false;
                                    try
                                    {
                                        // A throw from the steps request, such as its
                                        // TimeoutException, is caught here, leaving readResult
                                        // false.
                                        readResult = await StartActivityReadAsync(ObservationType.Steps);
                                    }
                                    catch (Exception stepsException)
                                    {
                                        Debug.WriteLine($"============================Steps fetch request failed: {stepsException.Message}============================");
                                    }
                                    // This is set only after the steps fetch request has been
                                    // written. The next finish notification then ends the read.
                                    // If the request failed, the read ends here instead.
                                    _allFetchCompleted = true;
                                    // After a successful request the read stays open, with
                                    // _isReading unchanged. The next finish reply then reaches the
                                    // else branch and sets _readSuccess.
                                    if (readResult)
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    // Set before _isReading is cleared below, so ReadDataAsync
                                    // sees success as soon as its wait loop exits.
                                    _readSuccess = true;
                                    Debug.WriteLine($"============================Activity fetch completed successfully: {_currentDateTimeOffset.ToString()}============================");
                                    _currentDateTimeOffset = DateTimeOffset.Now;
                                }
                            }
                            else
                            {
                                Debug.WriteLine($"============================Activity fetch completed with unexpected activity metadata============================");
                            }
                            // Reached after the final finish reply, after a failed steps request,
                            // or after an unrecognised 3-byte reply. Clearing _isReading ends
                            // ReadDataAsync's wait, and _readSuccess decides the outcome.
                            _isReading = false;
                            _readingStarted = false;
                        }
                        else
                        {
                            Debug.WriteLine($"============================Fetch Characteristics failed with unexpected activity metadata============================");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.WriteLine($"============================FetchCharacteristic_ValueUpdated: {exception.Message}============================");
                return;
            }
        }

        /// <summary>
        /// Get Step and HeartRate data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // Catches everything for the same reason as the fetch handler; a bad packet is logged
            // and dropped.
            try
            {
                if (e.Characteristic != null)
                {
                    if (e.Characteristic.Value != null)
                    {
                        Debug.WriteLine($"============================DataCharacteristic_ValueUpdated: {BitConverter.ToString(e.Characteristic.Value)}============================");
                        var justForPrint = string.Empty;
                        foreach (byte byteValue in e.Characteristic.Value)
                        {
                            justForPrint += $"{byteValue & 0xff} | ";
                        }

                        Debug.WriteLine($"============================DataCharacteristic_ValueUpdated: {justForPrint}============================");

                        // Heart-rate packets are one counter byte plus 6-byte records, so their
                        // length leaves remainder 1 when divided by 6. A 13-byte packet holds two
                        // records, read from offsets 1 and 7.
                        if (_currentObservationType == ObservationType.HeartRate && e.Characteristic.Value.Length % 6 == 1) //HeartRate
                        {
                            // A packet whose counter is not one more than the last accepted
                            // counter is skipped entirely, and lastPacketCounter does not advance.
                            if ((byte)(lastPacketCounter + 1) == e.Characteristic.Value[0])
                            {
                                // The first accepted packet switches ReadDataAsync's wait from the
                                // ReadTimeout bound to waiting for the finish reply.
                                _readingStarted = true;
                                lastPacketCounter++;
                                Debug.WriteLine($"============================HeartRate Activity data packet counter: {e.Characteristic.Value[0]}============================");

                                /*
                                 * First byte is packet number - Packages can be expected to have the maximum length of MAX_BLE - 2 - (x * 6) where x is equal to any positive integer.
                                 * This should explain the offset of 'i' starting with 1 when we take the first byte out.
                                 * Every 6 bytes together represents one HeartRate reading. Thus taking i increment value of 6
                                 */
                                for (int i = 1; i < e.Characteristic.Value.Length; i += 6)
                                {
                                    byte[] readingBytes = new byte[6];
                                    Array.Copy(e.Characteristic.Value, i, readingBytes, 0, 6);
                                    var heartRate = ConvertBytesToHeartRate(readingBytes);
                                    
                                    // Kept only if it is not older than the requested start and
                                    // holds a heart rate above 0.
                                    if (heartRate.ObservationDateTime >= _initialDateTimeOffset && heartRate.ObservationValue2 > 0)
                                    {
                                        _observationList.Add(heartRate);
                                    }
                                }
                            }
                            else
                            {
                                Debug.WriteLine($"============================HeartRate Activity data read failed | Invalid package counter: {e.Characteristic.Value[0]}============================");
                            }
                        }
                        else if (_currentObservationType == ObservationType.Multiple && e.Characteristic.Value.Length % 4 == 1) //Steps
                        {
                            
                            // Same counter rule as for heart-rate packets; a 9-byte packet holds
                            // two 4-byte records after the counter.
                            if ((byte)(lastPacketCounter + 1) == e.Characteristic.Value[0])
                            {
                                _readingStarted = true;
                                lastPacketCounter++;
                                Debug.WriteLine($"============================Steps Activity data packet counter: {e.Characteristic.Value[0]}============================");
                                /*
                                 * First byte is packet number - Packages can be expected to have the maximum length of MAX_BLE - 2 - (x * 4) where x is equal to any positive integer.
                                 * This should explain the offset of 'i' starting with 1 when we take the first byte out.
                                 * Every 4 bytes together represents one step reading. Thus taking i increment value of 4
                                 * Third byte(index 2) is the steps read value.
                                 * Fourth byte(index 3) is the heart rate read value. 
                                 */
                                for (int i = 3; i < e.Characteristic.Value.Length - 1; i += 3)
                                {
                                    DeviceObservationModel stepOrHeartRateObservation;

                                    // i is advanced twice per record: by i++ inside the
                                    // initialiser and by the loop's += 3. For a 9-byte packet it
                                    // reads steps at 3 and heart rate at 4, then at 7 and 8, and
                                    // stops at 11.
                                    stepOrHeartRateObservation = new DeviceObservationModel()
                                    {
                                        ObservationValue = e.Characteristic.Value[i++] & 0xff, //Step value
                                        ObservationValue2 = e.Characteristic.Value[i] & 0xff, //HR value
                                        ObservationDateTime = _currentDateTimeOffset,
                                        ObservationType = (_observationType == ObservationType.All || _observationType == ObservationType.Multiple) ? ObservationType.Multiple : _observationType
                                    };

                                    // Kept if not older than the start and either has steps, or,
                                    // unless only Steps were asked for, has a heart rate from 1 to
                                    // 254. Steps 12 with heart rate 255 is kept; steps 0 with
                                    // heart rate 255 is dropped.
                                    if (stepOrHeartRateObservation.ObservationDateTime >= _initialDateTimeOffset && (stepOrHeartRateObservation.ObservationValue > 0 || (_observationType != ObservationType.Steps && stepOrHeartRateObservation.ObservationValue2 > 0 && stepOrHeartRateObservation.ObservationValue2 < 255.0)))
                                    {
                                        // A heart rate of 255 is stored as 0, so a record kept for
                                        // its steps carries no heart rate.
                                        if (stepOrHeartRateObservation.ObservationValue2 == 255.0)
                                        {
                                            stepOrHeartRateObservation.ObservationValue2 = 0;
                                        }
                                        _observationList.Add(stepOrHeartRateObservation);
                                    }

                                    // Every record moves the clock forward one minute, whether it
                                    // was kept or not, so timestamps stay aligned with the band's
                                    // per-minute sequence.
                                    _lastReadingDateTimeOffset = _currentDateTimeOffset;
                                    _currentDateTimeOffset = _currentDateTimeOffset.AddMinutes(1);
                                }
                            }
                            else
                            {
                                Debug.WriteLine($"============================Steps Activity data read failed | Invalid package counter: {e.Characteristic.Value[0]}============================");
                            }
                        }
                        else
                        {
                            Debug.WriteLine($"============================Activity data read failed | Unable to identify as Steps or HR | Unexpected package length: {e.Characteristic.Value.Length}============================");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.WriteLine($"============================DataCharacteristic_ValueUpdated: {exception.Message}============================");
                return;
            }
        }

        /// <summary>
        /// Second handshake step: encrypts the band's random key and sends it back. A timeout is
        /// thrown to the pairing handler, which logs it and leaves Authenticate to wait out its
        /// limit.
        /// </summary>
        private async Task EncryptAndSendAuthKeyAsync(ICharacteristic authCharacteristic)
        {
            //Get rand key
            byte[] authKey = new byte[16];
            // Bytes 3 to 18 of the band's [16, 2, 1, ...] reply hold the 16-byte random key. A
            // shorter value makes Array.Copy throw.
            Array.Copy(authCharacteristic.Value, 3, authKey, 0, 16);

            //Encrypt rand key with secret key
            AesManaged aesAlgorithm = new AesManaged();
            // ECB with no padding turns exactly one 16-byte block into one 16-byte ciphertext,
            // which is what the band expects back.
            aesAlgorithm.Mode = CipherMode.ECB;
            aesAlgorithm.Padding = PaddingMode.None;

            // The same array is written whole to the band when re-pairing. Only the part after its
            // first two bytes is the AES key, which must be 16, 24 or 32 bytes long.
            aesAlgorithm.Key = MiBandCommands.BYTE_SECRET_KEY.Skip(2).ToArray();
            ICryptoTransform transform = aesAlgorithm.CreateEncryptor();
            byte[] transformedKey = transform.TransformFinalBlock(authKey, 0, authKey.Length);

            //Send encrypted key
            List<byte> sendEncryptionCmd = new List<byte>(MiBandCommands.BYTE_SEND_ENCRYPTED_KEY_COMMAND);
            // Payload: the send-encrypted-key command bytes followed by the 16 cipher bytes.
            sendEncryptionCmd.AddRange(transformedKey.ToList());

            foreach(var encryptedByte in sendEncryptionCmd)
            {
                Debug.WriteLine($"{encryptedByte.ToString("X")}");
            }
            
            CancellationTokenSource timeoutToken = new CancellationTokenSource(ReadTimeout);
            var pubTask = authCharacteristic.WriteAsync(sendEncryptionCmd.ToArray(), timeoutToken.Token);

            // The write result is only logged. Pairing counts as done only when the band answers
            // [16, 3, 1].
            bool isKeySendSuccessful = await HandleAwaitableTask(pubTask, ReadTimeout, timeoutToken, false, true);
            if (timeoutToken.IsCancellationRequested)
            {
                Debug.WriteLine($"============================EncryptAndSendAuthKeyAsync: TimedOut============================");
                throw new TimeoutException($"EncryptAndSendAuthKeyAsync TimedOut");
            }

            Debug.WriteLine($"============================MI band pairing successful: {isKeySendSuccessful}============================");
        }

        /// <summary>
        /// MiBand2 Characteristic updated event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void MiBand2Characteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // async void handler for every pairing reply. All exceptions, including timeouts
            // thrown by EncryptAndSendAuthKeyAsync, are caught and logged here.
            try
            {
                if (e.Characteristic != null)
                {
                    if (e.Characteristic.Value != null)
                    {
                        // Only replies longer than two bytes that start with 16 are considered.
                        // Byte 1 names the step being answered and byte 2 its status.
                        if (e.Characteristic.Value.Length > 2 && e.Characteristic.Value[0] == 16)
                        {
                            // [16, 1, 1]: the band accepted the rewritten secret key.
                            if (e.Characteristic.Value[1] == 1 && e.Characteristic.Value[2] == 1)
                            {
                                // Acted on only during a key rewrite. The handshake then drops
                                // back to step 1 and asks for a new random key.
                                if (_pairingProcess == 3)
                                {
                                    Debug.WriteLine($"============================Secret key sending successful============================");
                                    _pairingProcess = 1;

                                    CancellationTokenSource timeoutToken = new CancellationTokenSource(ReadTimeout);
                                    var pubTask = e.Characteristic.WriteAsync(MiBandCommands.BYTE_AUTH_KEY_REQ_COMMAND, timeoutToken.Token);
                                    bool isSuccess = await HandleAwaitableTask(pubTask, ReadTimeout, timeoutToken, false, true);
                                    Debug.WriteLine($"============================Secret BYTE_AUTH_KEY_REQ_COMMAND status: {isSuccess}============================");
                                }
                                else
                                {
                                    Debug.WriteLine($"============================Secret key sending : Incorrect call {_pairingProcess}============================");
                                }
                                
                            }
                            else if (e.Characteristic.Value[1] == 2 && e.Characteristic.Value[2] == 1)
                            {
                                if (_pairingProcess == 1)
                                {
                                    Debug.WriteLine($"============================Request for a random authentication key from the band successful============================");
                                    // Advanced before the encrypted reply is sent, so the band's
                                    // answer to it is matched against step 2.
                                    _pairingProcess = 2;
                                    //Encrypt the rand key we got and write to MIBand with BYTE_SEND_ENCRYPTED_KEY_COMMAND as the command
                                    await EncryptAndSendAuthKeyAsync(e.Characteristic);
                                }
                                else
                                {
                                    Debug.WriteLine($"============================Request for a random authentication key from the band : Incorrect call {_pairingProcess}============================");
                                }
                            }
                            else if (e.Characteristic.Value[1] == 3 && e.Characteristic.Value[2] == 1)
                            {
                                if (_pairingProcess == 2)
                                {
                                    Debug.WriteLine($"============================Sending the encrypted random authentication key to the band successful============================");
                                    Debug.WriteLine($"============================MI band pairing successful============================");
                                    _isPaired = true;
                                    _pairingProcess = 0;
                                }
                                else
                                {
                                    Debug.WriteLine($"============================Sending the encrypted random authentication key to the band : Invalid {_pairingProcess}============================");
                                }
                            }
                            else if (e.Characteristic.Value[1] == 3 && e.Characteristic.Value[2] == 4)
                            {
                                if (_pairingProcess == 2)
                                {
                                    Debug.WriteLine($"============================Pairing not available needs to re-paired============================");                                    
                                    _wasPairingNeeded = true;
                                    // Step 3 makes the [16, 1, 1] confirmation restart the key
                                    // request. _wasPairingNeeded tells SendNotificationToDevice
                                    // that this happened.
                                    _pairingProcess = 3;
                                    
                                    CancellationTokenSource timeoutToken = new CancellationTokenSource(ReadTimeout);
                                    var pubTask = e.Characteristic.WriteAsync(MiBandCommands.BYTE_SECRET_KEY, timeoutToken.Token);
                                    bool isSuccess = await HandleAwaitableTask(pubTask, ReadTimeout, timeoutToken, false, true);
                                    Debug.WriteLine($"============================Re-pairing write: {isSuccess}============================");
                                }
                                else
                                {
                                    Debug.WriteLine($"============================Pairing not available needs to re-paired : Invalid attempt {_pairingProcess}============================");
                                }
                                
                            }
                            else
                            {
                                // Any other [16, x, y] reply, including a known one where byte 2
                                // is not the expected status, fails the pairing at once.
                                _pairFailed = true;
                                _pairingProcess = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.WriteLine($"============================MiBand2Characteristic_ValueUpdated : Failed {exception.Message}============================");
            }
        }

        private DeviceObservationModel ConvertBytesToHeartRate(byte[] byteData)
        {
            string hexStringData = string.Empty;
            // Bytes 3, 2, 1, 0 are joined as hex, i.e. the first four bytes are read low byte
            // first as Unix seconds. Bytes { 0x10, 0x0E, 0, 0 } give "00000E10" = 3600 seconds.
            for (int i = 3; i >= 0; --i)
            {
                hexStringData += byteData[i].ToString("X2");
            }
            var heartReadingDateTimeOffset = DateTimeOffsetExtensions.FromUnixTimeSeconds(Convert.ToInt64(hexStringData, 16));

            Debug.WriteLine($"============================DateTime HEX: {hexStringData} | Date: {heartReadingDateTimeOffset}============================");           
            // Byte 5 is the heart rate; byte 4 is not read.
            int heartRateValue = byteData[5];

            return new DeviceObservationModel()
            {
                ObservationValue2 = heartRateValue,
                ObservationDateTime = heartReadingDateTimeOffset,
                ObservationType = ObservationType.HeartRate
            };
        }

        private byte[] GetTimeBytesWithCommand(DateTimeOffset dateTimeOffset, byte activityCommand)
        {
            long timeZoneInfo = dateTimeOffset.Offset.Ticks / 15 / 60 / TimeSpan.TicksPerSecond;

            byte[] dateTimeBytes = Conversions.DateTimeOffsetToTimeBytes(dateTimeOffset);
            // Ten bytes: the start-date command, the activity command, the first six bytes of the
            // converted time and its last two bytes. The bytes between are left out.
            byte[] timeBytes = new byte[] { MiBandCommands.BYTE_ACTIVITY_DATA_START_DATE_COMMAND, activityCommand, dateTimeBytes[0], dateTimeBytes[1], dateTimeBytes[2], dateTimeBytes[3], dateTimeBytes[4], dateTimeBytes[5], dateTimeBytes[dateTimeBytes.Length - 2], dateTimeBytes[dateTimeBytes.Length - 1] };

            return timeBytes;
        }

        private async Task<BaseDTO> StartFirmwareUpdate()
        {
            Debug.WriteLine("StartFirmwareUpdate | Called");
            BaseDTO responseDTO = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };
            ICharacteristic fwControlCharacteristic = null;

            try
            {
                // The firmware file is chosen by hardware revision. An unsupported revision
                // returns null, and the method returns OperationFailed without writing anything.
                string firmwareFileName = await GetFirmwareFile();
                if (firmwareFileName != null)
                {
                    // Both the uploaded data and the checksum come from this field, which the
                    // notification handler reads while the upload runs.
                    _firmwareDataBytes = FileHelper.FileToByteArray(firmwareFileName);
                    if (_firmwareDataBytes != null)
                    {
                        //Step 1
                        byte[] sizeBytes = Conversions.Uint24ToBytes(_firmwareDataBytes.Length);

                        // The start command is 1 followed by the three bytes from Uint24ToBytes
                        // for the image length; 24 bits allow up to 16 777 215 bytes.
                        byte[] bytes = new byte[4];
                        int t = 0;
                        bytes[t++] = 1;
                        bytes[t++] = sizeBytes[0];
                        bytes[t++] = sizeBytes[1];
                        bytes[t++] = sizeBytes[2];

                        fwControlCharacteristic = await GetCharacteristicFromServiceAsync("00001530-0000-3512-2118-0009af100700", "00001531-0000-3512-2118-0009af100700");

                        // Attached before notifications start, so the band's reply to the start
                        // command reaches the handler. It is detached on every exit after this
                        // point that a return does not skip.
                        fwControlCharacteristic.ValueUpdated += FirmwareControlCharacteristic_ValueUpdated;
                        CancellationTokenSource miBandCharCancelTokenSource = new CancellationTokenSource();
                        var notifyMiBandFirmwareCharTask = fwControlCharacteristic.StartUpdatesAsync(miBandCharCancelTokenSource.Token);
                        Debug.WriteLine("============================HandleAwaitableTask called : firmwareCharacteristic StartUpdatesAsync============================");

                        bool taskCompleted = await HandleAwaitableTask(notifyMiBandFirmwareCharTask, 20000, miBandCharCancelTokenSource);
                        if (!taskCompleted)
                        {
                            Debug.WriteLine("StartFirmwareUpdate | notifyMiBandFirmwareCharTask did not complete");
                            return responseDTO;
                        }

                        if (notifyMiBandFirmwareCharTask.IsFaulted)
                        {
                            notifyMiBandFirmwareCharTask.Exception.Handle((exception) =>
                            {
                                return true;
                            });
                            Debug.WriteLine("StartFirmwareUpdate | notifyMiBandFirmwareCharTask start update failure");
                            return responseDTO;
                        }

                        // The start command is written without a timeout token. Everything after
                        // it happens in FirmwareControlCharacteristic_ValueUpdated.
                        var success = await fwControlCharacteristic.WriteAsync(bytes);
                        Debug.WriteLine($"============================UpdateDeviceFirmware | {success}============================");
                        if (success)
                        {
                            //Step 2 
                            _firmwareStatus = FirmwareStatus.Init;
                            CancellationTokenSource firmwareWaitToken = new CancellationTokenSource(BleConstants.FW_UPDATE_TIMEOUT);
                            // Two-stage wait. First it waits until the handler reports Complete or
                            // Failed; then, unless Failed, until IsDeviceConnected is true again
                            // after the band reboots. FW_UPDATE_TIMEOUT bounds both stages
                            // together.
                            Task firmwareTask = Task.Run(() =>
                            {
                                while (!firmwareWaitToken.IsCancellationRequested && _firmwareStatus != FirmwareStatus.Complete && _firmwareStatus != FirmwareStatus.Failed) { }
                                while (!firmwareWaitToken.IsCancellationRequested && _firmwareStatus != FirmwareStatus.Failed && !IsDeviceConnected) { }
                            });
                            Debug.WriteLine("============================HandleAwaitableTask called : firmwareTask============================");
                            
                            //allow 10 minutes to update firmware for safety
                            await HandleAwaitableTask(firmwareTask, BleConstants.FW_UPDATE_TIMEOUT);
                            // Only Complete counts as success. A Failed status or an expired wait
                            // leaves OperationFailed.
                            if (_firmwareStatus == FirmwareStatus.Complete)
                            {
                                responseDTO.ErrorCode = DeviceErrorCodes.NoError;
                            }
                        }
                        fwControlCharacteristic.ValueUpdated -= FirmwareControlCharacteristic_ValueUpdated;
                    }
                }
            }
            catch (Exception e)
            {
                //cleanup
                if (fwControlCharacteristic != null) fwControlCharacteristic.ValueUpdated -= FirmwareControlCharacteristic_ValueUpdated;
                // Rethrown after detaching, so UpdateDeviceFirmware's handlers choose the error
                // code.
                throw e;
            }
            return responseDTO;
        }

        private async Task<string> GetFirmwareFile()
        {
            var hwRevisionChar = await GetCharacteristicFromServiceAsync("0000180a-0000-1000-8000-00805f9b34fb", "00002a27-0000-1000-8000-00805f9b34fb");                
            await hwRevisionChar.ReadAsync();
            Debug.WriteLine($"============================Hardware version: {hwRevisionChar.StringValue}============================");
            // Exact hardware revision text decides the file, and several revisions share one file.
            // Any other text, including an empty value, returns null.
            switch (hwRevisionChar.StringValue)
            {
                case "V0.1.3.2":
                case "V0.1.3.3":
                case "V0.1.3.4":
                    return "Mili_pro.fw";
                case "V0.9.3.3":
                case "V0.9.3.4":
                    return "Mili_pro_tph.fw";
                case "V0.16.2.2":
                    return "Mili_pro_tph_as7000.fw";
            }

            Debug.WriteLine("============================Firmware update not supported for this device============================");
            return null;
        }

        /// <summary>
        /// Fimrware characteristic value updated event handle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void FirmwareControlCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // async void, run for each control-point notification during an upload. It only sets
            // _firmwareStatus, which StartFirmwareUpdate is polling.
            if (e != null)
            {
                if (e.Characteristic != null)
                {
                    if (e.Characteristic.Value != null)
                    {
                        // Only 3-byte notifications are handled. Any other length is ignored and
                        // leaves the status unchanged.
                        if (e.Characteristic.Value.Length != 3)
                        {
                            Debug.WriteLine("============================Notifications should be 3 bytes long============================");
                            return;
                        }

                        // A reply of 0x10, a step code and success status 0x01 advances the
                        // upload. Any other 3-byte reply marks it Failed, which ends
                        // StartFirmwareUpdate's wait.
                        if (e.Characteristic.Value[0] == 0x10 && e.Characteristic.Value[2] == 0x01)
                        {
                            try
                            {
                                switch (e.Characteristic.Value[1])
                                {
                                    case 0x01:
                                        _firmwareStatus = FirmwareStatus.Updating;
                                        Debug.WriteLine("============================FirmwareControlCharacteristic_ValueUpdated | Sending Firmware Data============================");
                                        // Step 0x01: the band accepted the start command, so the
                                        // image data is sent. The returned boolean is not read, so
                                        // the status only moves on with the band's next
                                        // notification.
                                        await SendFirmwareDataAsync(e.Characteristic);
                                        break;
                                    case 0x03:
                                        _firmwareStatus = FirmwareStatus.Verifying;
                                        Debug.WriteLine("============================FirmwareControlCharacteristic_ValueUpdated | Sending Checksum============================");
                                        // Step 0x03: the band accepted the data, so the CRC of the
                                        // image is sent for checking.
                                        await SendChecksumAsync(e.Characteristic);
                                        break;
                                    case 0x04:
                                        _firmwareStatus = FirmwareStatus.Rebooting;
                                        Debug.WriteLine("============================FirmwareControlCharacteristic_ValueUpdated | Firmware update complete============================");
                                        // Step 0x04: the checksum was accepted, and 0x05 is
                                        // written to reboot the band.
                                        var success = await e.Characteristic.WriteAsync(new byte[] { 0x05 });
                                        Debug.WriteLine($"============================FirmwareControlCharacteristic_ValueUpdated | Reboot status: {success}============================");
                                        break;
                                    case 0x05:
                                        // Step 0x05: the reboot command was accepted.
                                        // StartFirmwareUpdate's second wait stage now waits for
                                        // the band to reconnect.
                                        _firmwareStatus = FirmwareStatus.Complete;
                                        Debug.WriteLine("============================FirmwareControlCharacteristic_ValueUpdated | Reboot command successfully sent============================");
                                        break;
                                    // Any other step code is logged and leaves the status
                                    // unchanged, so the wait continues until another notification
                                    // arrives or the timeout expires.
                                    default:
                                        Debug.WriteLine("============================FirmwareControlCharacteristic_ValueUpdated | Unexpected response during firmware update============================");
                                        break;
                                }
                            }
                            catch (Exception exception)
                            {
                                // An exception while sending sets Failed, which ends
                                // StartFirmwareUpdate's wait without success.
                                _firmwareStatus = FirmwareStatus.Failed;
                                Debug.WriteLine($"============================FirmwareControlCharacteristic_ValueUpdated | Failed: {exception.Message}============================");
                            }
                        }
                        else
                        {
                            _firmwareStatus = FirmwareStatus.Failed;
                            Debug.WriteLine("============================FirmwareControlCharacteristic_ValueUpdated | Unexpected notification during firmware update============================");
                        }
                    }
                }
            }
        }

        private async Task<bool> SendFirmwareDataAsync(ICharacteristic fwControlChar)
        {
            Debug.WriteLine("============================SendFirmwareData: Started============================");
            // Number of full 20-byte packets. A 4105-byte image gives 205 packets covering 4100
            // bytes, plus a last chunk of 5 bytes.
            int packets = _firmwareDataBytes.Length / 20;

            try
            {
                int firmwareProgress = 0;
                // 0x03 goes to the control characteristic before any data is written.
                await fwControlChar.WriteAsync(new byte[] { 0x03 });
                bool status = false;

                if (fwControlChar == null)
                {
                    Debug.WriteLine("============================SendFirmwareData: BLE_CHAR_MIBAND_FIRMWARE_DATA not found============================");
                    return false;
                }

                var fwDataChar = await GetCharacteristicFromServiceAsync("00001530-0000-3512-2118-0009af100700", "00001532-0000-3512-2118-0009af100700");

                for (int i = 0; i < packets; i++)
                {
                    // Each packet covers bytes i * 20 up to i * 20 + 20 and is followed by a 10 ms
                    // pause.
                    status = await fwDataChar.WriteAsync(Conversions.Subarray(_firmwareDataBytes, i * 20, i * 20 + 20));
                    await Task.Delay(10);
                    firmwareProgress += 20;
                    int progressPercent = (int)(firmwareProgress / (float)_firmwareDataBytes.Length * 100);
                    // After every 100th packet (i = 100, 200, ...) a single zero byte goes to the
                    // control characteristic. For the 4105-byte image, at i = 100 the progress is
                    // 2020 bytes, logged as 49%.
                    if (i > 0 && i % 100 == 0)
                    {
                        status = await fwControlChar.WriteAsync(new byte[1]);
                        Debug.WriteLine($"============================SendFirmwareData | status: {status} \n >>>>>>>>>> Firmware progress: {progressPercent}%============================");
                    }
                }
                // Sends any bytes left after the full packets; an image whose length is a multiple
                // of 20 skips this.
                if (firmwareProgress < _firmwareDataBytes.Length)
                {
                    status = await fwDataChar.WriteAsync(Conversions.Subarray(_firmwareDataBytes, packets * 20, _firmwareDataBytes.Length));
                    Debug.WriteLine($"============================SendFirmwareData | Wrting BLE_CHAR_MIBAND_FIRMWARE_DATA lastChunk: {status}============================");
                    await Task.Delay(10);
                    firmwareProgress = _firmwareDataBytes.Length;
                }

                // A final zero byte on the control characteristic closes the transfer. The band
                // then answers with step 0x03, which triggers SendChecksumAsync.
                status = await fwControlChar.WriteAsync(new byte[1]);
                Debug.WriteLine($"============================SendFirmwareData: Wrting BYTE_FIRMWARE_UPDATE_SYNC: {status}============================");
            }
            catch (Exception e)
            {
                Debug.WriteLine($"============================SendFirmwareData: Failed with exception: {e.Message}============================");
                return false;
            }

            Debug.WriteLine("============================SendFirmwareData: Completed============================");
            return true;
        }
        private async Task SendChecksumAsync(ICharacteristic fwControlChar)
        {
            Debug.WriteLine("============================SendChecksum | Started============================");
            // The CRC-16 covers the whole image. It is sent as { 0x04, b0, b1 }, with the two
            // bytes in the order Uint16ToBytes returns them.
            int crc16 = Conversions.CalculateCRC16(_firmwareDataBytes);
            byte[] bytes = Conversions.Uint16ToBytes(crc16);
            var status = await fwControlChar.WriteAsync(new byte[] { 0x04, bytes[0], bytes[1] });
            Debug.WriteLine($"============================SendChecksum | Completed: {status}============================");
        }

        #endregion
    }
}
