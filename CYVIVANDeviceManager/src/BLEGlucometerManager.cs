/*
 * Reads stored records from a glucose meter over BLE through the 0x1808 glucose service.
 * ReadDataAsync subscribes to every notifying characteristic of that service. It then writes a
 * get-stored-records command carrying the start sequence number to racpCharacteristic and waits on
 * a shared TaskCompletionSource. GlucoseCharacteristic_ValueUpdated completes that wait: it parses
 * measurement and context notifications into _glucoseRecordList, treats any other notification as
 * the end of the transfer, and pushes the read timeout further out on every notification. On every
 * path out of the read, the handlers are detached, the shared state is cleared and a
 * still-connected device is disconnected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using CYVIVAN.DeviceManager.Models;

namespace CYVIVAN.DeviceManager
{
    /// <summary>
    /// Manages BLE glucometer devices.
    /// </summary>
    public class BLEGlucometerManager : BleDeviceManager
    {
        /// <summary>
        /// Time characteristic of the glucose device.
        /// </summary>
        protected override Task<ICharacteristic> GetCurrentTimeCharacteristicAsync()
        {
            // Looks up characteristic 0x2A08 inside service 0x1808, both given as full 128-bit
            // strings on the Bluetooth base UUID.
            return GetCharacteristicFromServiceAsync("00001808-0000-1000-8000-00805f9b34fb", "00002a08-0000-1000-8000-00805f9b34fb");
        }

        /// <summary>
        /// Filled by the notification handler during one read and cleared in ReadDataAsync's
        /// finally block, so it only ever holds records of the current read.
        /// </summary>
        protected List<DeviceObservationModel> _glucoseRecordList = new List<DeviceObservationModel>();

        protected override async Task<DeviceObservationDTO> ReadDataAsync(ObservationType observationType, long sequenceNo = 0, DateTimeOffset lastReadingDataTime = default(DateTimeOffset))
        {
            var deviceObservations = new DeviceObservationDTO { ErrorCode = DeviceErrorCodes.NoError };
            IEnumerable<ICharacteristic> characteristics = null;

            try
            {
                // The incoming number is the last record the caller already has, so the request
                // starts one past it, e.g. 41 becomes 42; 0 is sent unchanged and asks from the
                // start.
                if (sequenceNo > 0)
                {
                    sequenceNo++;
                }
                var glucoseService = await GetServiceAsync(new Guid("00001808-0000-1000-8000-00805f9b34fb"));
                characteristics = await GetCharacteristicsAsync(glucoseService);

                ICharacteristic racpCharacteristic = null;
                // Every characteristic that can notify is subscribed, not only the record ones, so
                // that a reply from racpCharacteristic also reaches the handler, whose fallback
                // branch ends the transfer.
                foreach (var characteristic in characteristics)
                {
                    if (characteristic.CanUpdate)
                    {
                        characteristic.ValueUpdated += GlucoseCharacteristic_ValueUpdated;

                        var cancellationTokenSource = new CancellationTokenSource();
                        var glucoseCharTask = characteristic.StartUpdatesAsync(cancellationTokenSource.Token);
                        Debug.WriteLine($"============================{nameof(HandleAwaitableTask)} called : {characteristic.Name} {nameof(ICharacteristic.StartUpdatesAsync)}============================");
                        // Waits up to 20000 ms for the subscription to be enabled; a timeout or a
                        // fault ends the whole read with OperationFailed, and the finally block
                        // still unhooks handlers and disconnects.
                        var taskCompleted = await HandleAwaitableTask(glucoseCharTask, timeout: 20000, cancelTokenSource: cancellationTokenSource);

                        if (!taskCompleted)
                        {
                            Debug.WriteLine($"============================{nameof(glucoseCharTask)} for {characteristic.Name} fetch did not complete============================");
                            deviceObservations.ErrorCode = DeviceErrorCodes.OperationFailed;
                            return deviceObservations;
                        }

                        if (glucoseCharTask.IsFaulted)
                        {
                            // Marks every inner exception as handled so the faulted task's
                            // exception counts as observed.
                            glucoseCharTask.Exception.Handle((exception) =>
                            {
                                Debug.WriteLine($"============================{nameof(glucoseCharTask)} for {characteristic.Name} notification failed: {exception.Message}============================");
                                return true; // don't rethrow, task complete
                            });

                            deviceObservations.ErrorCode = DeviceErrorCodes.OperationFailed;
                            return deviceObservations;
                        }

                        // Kept as the target for the records command; it stays null if no
                        // notifying characteristic has this id.
                        if (characteristic.Id.ToString() == "00002a52-0000-1000-8000-00805f9b34fb")
                        {
                            racpCharacteristic = characteristic;
                        }
                    }
                }

                // Must exist before the command is written, since the handler may complete it as
                // soon as the device answers; the handler's ?. calls do nothing while it is null.
                _readingTaskCompletion = new TaskCompletionSource<bool>();
                var getRecordsCommand = GlucoseDeviceCommands.BYTE_COMMAND_GET_STORED_RECORDS;
                // Bytes 3 and 4 carry the start sequence number, low byte first: 301 (0x012D)
                // gives 0x2D then 0x01. Only the low 16 bits are sent.
                getRecordsCommand[3] = (byte)(sequenceNo & 0x00FF);
                getRecordsCommand[4] = (byte)((0xFF00 & sequenceNo) >> 8);
                await Task.Delay(500);
                await WriteCharacteristicAsync(racpCharacteristic, getRecordsCommand, deviceObservations);

                if (deviceObservations.ErrorCode == DeviceErrorCodes.NoError)
                {
                    // The source cancels itself after ReadTimeout and the registration turns that
                    // into a false result; because every notification calls CancelAfter again,
                    // this limits silence between notifications, not the total read time. The
                    // handler's own Cancel after success fires the same callback, but TrySetResult
                    // then has no effect.
                    _readingTaskCancellationSource = new CancellationTokenSource(ReadTimeout);
                    _readingTaskCancellationSource.Token.Register(() => _readingTaskCompletion?.TrySetResult(false));

                    // True means the end-of-transfer notification arrived; false means the
                    // inactivity timeout ran out first.
                    if (await _readingTaskCompletion.Task)
                    {
                        if (_glucoseRecordList?.Count > 0)
                        {
                            // ToList copies the records because the finally block clears
                            // _glucoseRecordList before the caller sees the result; the returned
                            // sequence number is the highest among the received records.
                            deviceObservations.DeviceObservations = _glucoseRecordList.ToList();
                            deviceObservations.SequenceNumber = _glucoseRecordList.Max(x => x.SequenceNumber);
                        }
                        else
                        {
                            // With no new records the caller gets back its stored sequence, so the
                            // next read asks again from one past it.
                            deviceObservations.SequenceNumber = sequenceNo > 0 ? sequenceNo - 1 : sequenceNo;
                        }
                    }
                    else if (deviceObservations.ErrorCode == DeviceErrorCodes.NoError)
                    {
                        // A timeout with no earlier write error is reported as OperationFailed,
                        // and records received before it are not returned.
                        deviceObservations.ErrorCode = DeviceErrorCodes.OperationFailed;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"============================ReadDataAsync failed: {ex.Message}============================");
                // Clears the shared _isReading flag, releases a still-pending wait with false and
                // stops the inactivity timer.
                _isReading = false;
                deviceObservations.ErrorCode = DeviceErrorCodes.OperationFailed;
                if (_readingTaskCompletion?.Task.IsCompleted == false)
                {
                    _readingTaskCompletion.TrySetResult(false);
                    _readingTaskCancellationSource?.Cancel();
                }
            }
            finally
            {
                // Detaches from the same characteristics the handler was attached to; adding it
                // again on the next read without this would deliver each event twice.
                // characteristics is null if the service lookup threw.
                if (characteristics?.Count() > 0)
                {
                    foreach (var characteristic in characteristics)
                    {
                        if (characteristic.CanUpdate)
                        {
                            characteristic.ValueUpdated -= GlucoseCharacteristic_ValueUpdated;
                        }
                    }
                }

                _readingTaskCompletion = null;
                _readingTaskCancellationSource = null;
                _glucoseRecordList.Clear();

                // Every read ends by disconnecting a device that is still connected.
                if (BleDevice.State == DeviceState.Connected)
                {
                    await DisconnectFromDeviceAsync();
                }
            }
            return deviceObservations;
        }

        /// <summary>
        /// Measurement notifications (0x2A18) and context notifications (0x2A34) are parsed into
        /// _glucoseRecordList by BleDataExtract; a notification from any other subscribed
        /// characteristic completes the wait with true.
        /// </summary>
        private void GlucoseCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // Restarts the inactivity timeout on every notification, whatever its source.
            _readingTaskCancellationSource?.CancelAfter(ReadTimeout);
            if (e.Characteristic.Id.ToString() == "00002a18-0000-1000-8000-00805f9b34fb")
            {
                BleDataExtract.ExtractGlucoseData(e.Characteristic, _glucoseRecordList);
            }
            else if (string.Equals(e.Characteristic.Id.ToString(), "00002a34-0000-1000-8000-00805f9b34fb"))
            {
                _readingStarted = true;
                BleDataExtract.ExtractGlucoseMeal(e.Characteristic, _glucoseRecordList);
            }
            else
            {
                Debug.WriteLine($"============================Finished reading data! YAY!============================");
                _readingTaskCompletion?.TrySetResult(true);
                _readingTaskCancellationSource?.Cancel();
            }
        }
    }
}
