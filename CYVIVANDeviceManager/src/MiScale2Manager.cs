/*
 * Drives a BLE scale. It reads, sets and syncs the scale's clock through the Current Time
 * characteristic (0x2A2B) in service 0x181B, and downloads stored weight records from a
 * vendor-specific characteristic in the same service. ReadDataAsync subscribes to notifications on
 * the history characteristic, syncs the clock and writes the user-identifier and get-history
 * commands. It then waits on a TaskCompletionSource that the notification handler completes on an
 * end packet, or that an idle timeout completes with false. Each notification is split into
 * 13-byte records, which AddWeightObservationToList decodes into _weightRecordList. The list,
 * completion source and cancellation source are shared between the read and the handler, and are
 * reset when the read ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace CYVIVAN.DeviceManager
{

    /// <summary>
    /// Manager for Mi scale 2 device.
    /// </summary>
    public class MiScale2Manager : BleDeviceManager
    {
        /// <summary>
        /// Record of weight logs.
        /// </summary>
        protected List<DeviceObservationModel> _weightRecordList = new List<DeviceObservationModel>();

        /// <summary>
        /// Get Date and Time
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public override async Task<CYVIVAN.DeviceManager.Models.BaseDTO> GetDeviceDateTimeAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            // Starts as NoError. EstablishConnectionAsync may change it, and the read runs only if
            // it is still NoError afterwards.
            var result = new CYVIVAN.DeviceManager.Models.BaseDTO { ErrorCode = DeviceErrorCodes.NoError };

            try
            {
                await EstablishConnectionAsync(result);

                if (result.ErrorCode == DeviceErrorCodes.NoError)
                {
                    var currentTimeChar = await GetCharacteristicFromServiceAsync("0000181b-0000-1000-8000-00805f9b34fb", "00002a2b-0000-1000-8000-00805f9b34fb");
                    var currentTimeCharTask = currentTimeChar.ReadAsync(cancellationToken);
                    // HandleAwaitableTask waits up to ReadTimeout for the read. Afterwards only
                    // the caller's token is checked, and a cancelled token is reported as TimedOut
                    // rather than as a cancellation.
                    await HandleAwaitableTask(currentTimeCharTask, ReadTimeout);

                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new TimeoutException($"GetDeviceDateTimeAsync timed out");
                    }

                    result.DeviceDateTimeOffset = Conversions.TimeByteToDateTimeOffset(currentTimeCharTask.Result, false);
                    result.ErrorCode = DeviceErrorCodes.NoError;
                }
            }
            catch (TimeoutException exTimeOut)
            {
                // Timeouts map to TimedOut, and ErrorDescription holds the stack trace, not the
                // message.
                result.ErrorCode = DeviceErrorCodes.TimedOut;
                result.ErrorDescription = exTimeOut.StackTrace;
                System.Diagnostics.Debug.WriteLine("============================GetDeviceDateTimeAsync : " + exTimeOut.Message + "============================");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("============================GetDeviceDateTimeAsync failed : " + ex.Message + "============================");
                // Keeps any error code already set, so an earlier specific error is not replaced
                // by the generic OperationFailed.
                if (result.ErrorCode == DeviceErrorCodes.NoError)
                {
                    result.ErrorCode = DeviceErrorCodes.OperationFailed;
                }
            }

            return result;
        }

        /// <summary>
        /// Set Date and Time
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public override async Task<CYVIVAN.DeviceManager.Models.BaseDTO> SetDeviceDateTimeAsync(DateTimeOffset dateTime)
        {
            var result = new CYVIVAN.DeviceManager.Models.BaseDTO { ErrorCode = DeviceErrorCodes.NoError };

            try
            {
                await EstablishConnectionAsync(result);

                if (result.ErrorCode == DeviceErrorCodes.NoError)
                {
                    var currentTimeChar = await GetCharacteristicFromServiceAsync("0000181b-0000-1000-8000-00805f9b34fb", "00002a2b-0000-1000-8000-00805f9b34fb");
                    // This token source cancels itself after ReadTimeout. It is passed both to
                    // WriteAsync and to HandleAwaitableTask.
                    var timeoutToken = new CancellationTokenSource(ReadTimeout);

                    var timeBytes = Conversions.DateTimeOffsetToTimeBytes(dateTime, true);
                    
                    // HandleAwaitableTask returns whether the write finished. Even when it reports
                    // success, a token already cancelled by the deadline turns the result into
                    // TimedOut.
                    if(await HandleAwaitableTask(currentTimeChar.WriteAsync(timeBytes, timeoutToken.Token), ReadTimeout, timeoutToken, false, true))
                    {
                        if (timeoutToken.IsCancellationRequested)
                        {
                            throw new TimeoutException($"SetDeviceDateTimeAsync timed out");
                        }
                        result.ErrorCode = DeviceErrorCodes.NoError;
                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine($"============================SetDeviceDateTimeAsync : WriteAsync : Failed============================");
                        result.ErrorCode = DeviceErrorCodes.OperationFailed;
                    }
                }
            }
            catch (TimeoutException exTimeOut)
            {
                result.ErrorCode = DeviceErrorCodes.TimedOut;
                result.ErrorDescription = exTimeOut.StackTrace;
                System.Diagnostics.Debug.WriteLine("============================" + exTimeOut.Message + "============================");
            }
            catch (Exception ex)
            {
                if (result.ErrorCode == DeviceErrorCodes.NoError)
                {
                    result.ErrorCode = DeviceErrorCodes.OperationFailed;
                }
                System.Diagnostics.Debug.WriteLine("============================SetDeviceDateTimeAsync failed: " + ex.Message + "============================");
            }

            return result;
        }

        /// <summary>
        /// Sync Date and Time
        /// </summary>
        /// <returns></returns>
        public override async Task<CYVIVAN.DeviceManager.Models.BaseDTO> SyncDeviceDateTimeAsync()
        {
            var result = new CYVIVAN.DeviceManager.Models.BaseDTO { ErrorCode = DeviceErrorCodes.NoError };

            try
            {
                // Unlike the get and set methods, this one does not call EstablishConnectionAsync.
                // It relies on a connection already being open, as it is when ReadDataAsync calls
                // it.
                var currentTimeChar = await GetCharacteristicFromServiceAsync("0000181b-0000-1000-8000-00805f9b34fb", "00002a2b-0000-1000-8000-00805f9b34fb");
                var timeoutToken = new CancellationTokenSource(ReadTimeout);

                System.Diagnostics.Debug.WriteLine("============================SyncDeviceDateTime ReadAsync started============================");
                var timeBytesTask = currentTimeChar.ReadAsync(timeoutToken.Token);
                await HandleAwaitableTask(timeBytesTask, ReadTimeout, timeoutToken);
                System.Diagnostics.Debug.WriteLine("============================SyncDeviceDateTime ReadAsync complete============================");

                if (timeoutToken.IsCancellationRequested)
                {
                    throw new TimeoutException($"SyncDeviceDateTime GET TimedOut");
                }

                var bandDateTimeOffset = Conversions.TimeByteToDateTimeOffset(timeBytesTask.Result, false);

                // Convert.ToInt32 rounds the minute difference to the nearest whole number, with
                // halves going to even. So clocks up to 30 seconds apart count as equal: 20 s
                // gives 0.33 → 0 and no write, while 45 s gives 0.75 → 1 and a write. A differing
                // UTC offset forces a write even when the two instants match.
                if (Convert.ToInt32((DateTimeOffset.Now.Subtract(bandDateTimeOffset)).TotalMinutes) != 0
                    || DateTimeOffset.Now.Offset != bandDateTimeOffset.Offset)
                {
                    /* Use phone current time */
                    timeoutToken = new CancellationTokenSource(ReadTimeout);

                    // The write uses the new token source created just above, so it gets its own
                    // ReadTimeout window. It writes the phone's current time, not the value that
                    // was read.
                    var timeBytes = Conversions.DateTimeOffsetToTimeBytes(DateTimeOffset.Now, true);
                    if (await HandleAwaitableTask(currentTimeChar.WriteAsync(timeBytes, timeoutToken.Token), ReadTimeout, timeoutToken, false, true))
                    {
                        if (timeoutToken.IsCancellationRequested)
                        {
                            throw new TimeoutException($"SyncDeviceDateTime SET TimedOut");
                        }
                        result.ErrorCode = DeviceErrorCodes.NoError;
                    }
                    else
                    {
                        result.ErrorCode = DeviceErrorCodes.OperationFailed;
                    }
                }
                else
                {
                    result.ErrorCode = DeviceErrorCodes.NoError;
                }
            }
            catch (TimeoutException exTimeOut)
            {
                result.ErrorCode = DeviceErrorCodes.TimedOut;
                result.ErrorDescription = exTimeOut.StackTrace;
                System.Diagnostics.Debug.WriteLine("============================SyncDeviceDateTime : " + exTimeOut.Message + "============================");
            }
            catch (Exception ex)
            {
                if (result.ErrorCode == DeviceErrorCodes.NoError)
                {
                    result.ErrorCode = DeviceErrorCodes.OperationFailed;
                }
                System.Diagnostics.Debug.WriteLine("============================SyncDeviceDateTime failed : " + ex.Message + "============================");
            }

            return result;
        }

        /// <summary>
        /// Read weight fetched from device
        /// </summary>
        /// <returns>DeviceObservationDTO wrapper object</returns>
        protected override async Task<CYVIVAN.DeviceManager.Models.DeviceObservationDTO> ReadDataAsync(ObservationType observationType, long sequenceNo, DateTimeOffset lastReadingDataTime)
        {
            var deviceObservations = new CYVIVAN.DeviceManager.Models.DeviceObservationDTO
            {
                ErrorCode = DeviceErrorCodes.NoError
            };

            // Declared outside the try so the finally block can detach the handler even when a
            // later step throws.
            ICharacteristic weightHistoryCharacteristic = null;

            try
            {
                /* Get weight history characteristic */
                weightHistoryCharacteristic = await GetCharacteristicFromServiceAsync("0000181b-0000-1000-8000-00805f9b34fb", "00002a2f-0000-3512-2118-0009af100700");

                /* Set value updated method for weight history scsn characteristic */
                weightHistoryCharacteristic.ValueUpdated += this.WeightHistoryCharacteristic_ValueUpdated;

                /* Start notifying weight history scsn characteristic */
                var cancellationTokenSource = new CancellationTokenSource();

                // Notifications are enabled before any command is written, so that no history
                // packet is missed.
                var notifyWeightCharTask = weightHistoryCharacteristic.StartUpdatesAsync(cancellationTokenSource.Token);

                System.Diagnostics.Debug.WriteLine("============================HandleAwaitableTask called : notifyWeightCharTask StartUpdatesAsync============================");

                // Notification start-up gets a fixed 20000 ms limit instead of ReadTimeout. A
                // false result ends the read as OperationFailed, which still runs the finally
                // block that disconnects.
                var taskCompleted = await HandleAwaitableTask(notifyWeightCharTask, 20000, cancellationTokenSource, false, false);

                if (!taskCompleted)
                {
                    System.Diagnostics.Debug.WriteLine("============================notifyWeightCharTask for fetch did not complete============================");
                    deviceObservations.ErrorCode = DeviceErrorCodes.OperationFailed;

                    return deviceObservations;
                }

                // A faulted start is logged once per inner exception. Handle returns true for each
                // one, so the AggregateException is not rethrown here.
                if (notifyWeightCharTask.IsFaulted)
                {
                    notifyWeightCharTask.Exception.Handle(exception =>
                    {
                        System.Diagnostics.Debug.WriteLine("============================notifyWeightCharTask notification failed: " + exception.Message + "============================");
                        return true;
                    });
                    deviceObservations.ErrorCode = DeviceErrorCodes.OperationFailed;

                    return deviceObservations;
                }

                /* Sync device time with current phone time */
                var resSyncDeviceDateTime = await SyncDeviceDateTimeAsync();

                // The sync result becomes the read's error code. A clock that cannot be read or
                // set therefore stops the download before any command is written.
                deviceObservations.ErrorCode = resSyncDeviceDateTime.ErrorCode;

                if (deviceObservations.ErrorCode == DeviceErrorCodes.NoError)
                {
                    /* Write set user ID */
                    await WriteCharacteristicAsync(weightHistoryCharacteristic, MiScaleCommands.BYTE_SET_USER_IDENTIFIER, deviceObservations);

                    // Within this branch, the completion source is created before the get-history
                    // command is written. A notification arriving right after the write therefore
                    // always finds a source to complete.
                    if (deviceObservations.ErrorCode == DeviceErrorCodes.NoError)
                    {
                        /* Create taskCompletion source for waiting for read complete */
                        _readingTaskCompletion = new TaskCompletionSource<bool>();

                        /* Write get weight history */
                        await WriteCharacteristicAsync(weightHistoryCharacteristic, MiScaleCommands.BYTE_GET_WEIGHT_HISTORY, deviceObservations);

                        if (deviceObservations.ErrorCode == DeviceErrorCodes.NoError)
                        {
                            // Start a cancellation source for reading.
                            _readingTaskCancellationSource = new CancellationTokenSource(ReadTimeout);
                            // The source cancels after ReadTimeout, and the handler pushes that
                            // deadline back on every notification. The read therefore fails only
                            // when no packet arrives for a full ReadTimeout. On expiry the
                            // callback completes the wait with false. If the end packet has
                            // already set true, TrySetResult does nothing.
                            _readingTaskCancellationSource.Token.Register(() =>
                            {
                                _readingTaskCompletion?.TrySetResult(false);
                            });

                            if (await _readingTaskCompletion.Task)
                            {
                                // A copy is taken because the finally block clears
                                // _weightRecordList before the result is returned.
                                deviceObservations.DeviceObservations = _weightRecordList.ToList();
                            }
                            else if (deviceObservations.ErrorCode == DeviceErrorCodes.NoError)
                            {
                                // A timeout yields OperationFailed, and any records gathered so
                                // far are not returned.
                                deviceObservations.ErrorCode = DeviceErrorCodes.OperationFailed;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("============================ReadDataAsync failed: " + ex.Message + "============================");

                // Resets _isReading and releases a still-pending wait with false, so nothing stays
                // blocked on it.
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
                // The handler is detached first, so late notifications cannot touch the shared
                // fields that are reset next.
                if (weightHistoryCharacteristic != null) weightHistoryCharacteristic.ValueUpdated -= WeightHistoryCharacteristic_ValueUpdated;

                // Reset so the next ReadDataAsync starts with no pending completion source, no
                // cancellation source and no leftover records.
                _readingTaskCompletion = null;
                _readingTaskCancellationSource = null;
                _weightRecordList.Clear();

                // The scale is disconnected at the end of every read, successful or not, if it is
                // still connected.
                if (BleDevice.State == DeviceState.Connected)
                {
                    await DisconnectFromDeviceAsync();
                }
            }

            return deviceObservations;
        }

        /// <summary>
        /// Acknowledge read complete
        /// </summary>
        /// <returns>BaseDTO object</returns>
        public async Task<CYVIVAN.DeviceManager.Models.BaseDTO> AcknowledgeReadCompleteAsync()
        {
            var result = new CYVIVAN.DeviceManager.Models.BaseDTO
            {
                ErrorCode = DeviceErrorCodes.NoError
            };

            try
            {
                // Writes the history acknowledgment first. The user-identifier acknowledgment is
                // attempted only if result.ErrorCode is still NoError after that.
                var weightHistoryCharacteristic = await GetCharacteristicFromServiceAsync("0000181b-0000-1000-8000-00805f9b34fb", "00002a2f-0000-3512-2118-0009af100700");

                /* Write weight history Ack */
                await WriteCharacteristicAsync(weightHistoryCharacteristic, MiScaleCommands.BYTE_WEIGHT_HISTORY_ACK, result);

                /* Write set user identifier Ack */
                if (result.ErrorCode == DeviceErrorCodes.NoError)
                {
                    await WriteCharacteristicAsync(weightHistoryCharacteristic, MiScaleCommands.BYTE_SET_USER_IDENTIFIER_ACK, result);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("============================AcknowledgeReadCompleteAsync failed: " + ex.Message + "============================");
                result.ErrorCode = DeviceErrorCodes.OperationFailed;
            }

            return result;
        }

        /// <summary>
        /// Extracts weight observation when weight history char value updated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeightHistoryCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // Every notification pushes the read deadline back by ReadTimeout, including ones
            // ignored below.
            _readingTaskCancellationSource?.CancelAfter(ReadTimeout);

            if (e.Characteristic.Value != null && e.Characteristic.Value.Length > 0)
            {
                // A first byte of 0x03 marks the end of the history. The wait completes with true,
                // and the cancellation that follows finds it already completed.
                if (e.Characteristic.Value[0] == 0x03)
                {
                    _readingTaskCompletion?.TrySetResult(true);
                    _readingTaskCancellationSource?.Cancel();
                }
                else if (e.Characteristic.Value.Length == 26)
                {
                    // A 26-byte packet carries two 13-byte records, which are split and decoded in
                    // order. Lengths other than 13 and 26 are ignored.
                    System.Diagnostics.Debug.WriteLine("============================Weight fetched (2 records)============================");
                    this.AddWeightObservationToList(e.Characteristic.Value.Take(13).ToArray());
                    this.AddWeightObservationToList(e.Characteristic.Value.Skip(13).ToArray());
                }
                else if (e.Characteristic.Value.Length == 13)
                {
                    System.Diagnostics.Debug.WriteLine("============================Weight fetched (1 record)============================");
                    this.AddWeightObservationToList(e.Characteristic.Value);
                }
            }
        }

        /// <summary>
        /// Add weight observation to device observation list
        /// </summary>
        /// <param name="data"></param>
        private void AddWeightObservationToList(byte[] data)
        {
            // Record layout: byte 0 flags, byte 1 control, bytes 2–3 the year (little-endian),
            // bytes 4–8 month, day, hour, minute and second, bytes 9–10 a 16-bit value, and bytes
            // 11–12 the raw weight, little-endian.
            var controlByte = data[1];
            var isWeightRemoved = this.isBitSet(controlByte, 7);
            var isDateInvalid = this.isBitSet(controlByte, 6);
            var isStablilized = this.isBitSet(controlByte, 5);
            /* Only add observations which are stab and not invlaid and not removed */
            if (isStablilized && !isWeightRemoved && !isDateInvalid)
            {
                var flagByte = data[0];
                var isHeartRatePresent = this.isBitSet(flagByte, 0);
                var isImpedancePresent = this.isBitSet(controlByte, 6);
                var isWeightLb = this.isBitSet(controlByte, 1);

                var weightObservation = new DeviceObservationModel()
                {
                    ObservationType = ObservationType.Multiple
                };

                var year = ((data[3] & 0xFF) << 8) | (data[2] & 0xFF);
                var month = data[4];
                var day = data[5];
                var hour = data[6];
                var minute = data[7];
                var second = data[8];
                /* Get the local time zone */
                var dateTimeOffset = DateTimeOffset.Now;
                // The scale's clock fields are taken as local time at the phone's current UTC
                // offset, not the offset in effect on the record's own date.
                dateTimeOffset = new DateTimeOffset(year, month, day, hour, minute, second, dateTimeOffset.Offset);

                weightObservation.ObservationDateTime = dateTimeOffset.ToUniversalTime();
                if (isHeartRatePresent || isImpedancePresent)
                {
                    // Example: data[11] = 0x10 and data[12] = 0x27 give 0x2710 = 10000. That is
                    // stored as 100.0 on this branch, or 50.0 with the divisor of 200 below.
                    weightObservation.ObservationValue = (((data[12] & 0xFF) << 8) | (data[11] & 0xFF)) / 100.0;
                }
                else
                {
                    weightObservation.ObservationValue = (((data[12] & 0xFF) << 8) | (data[11] & 0xFF)) / 200.0;
                }

                // The 16-bit value from bytes 9–10 is stored raw in ObservationValue2, and only
                // when control bit 1 is set. Otherwise it stays 0.
                if (isWeightLb)
                {
                    weightObservation.ObservationValue2 = ((data[10] & 0xFF) << 8) | (data[9] & 0xFF);
                }

                _weightRecordList.Add(weightObservation);
            }
            else
            {
                System.Diagnostics.Debug.WriteLine($"============================Invalid weight received: isStabilized- {isStablilized} isWeightRemoved- {isWeightRemoved} isDateInvalid- {isDateInvalid}============================");
            }
        }

        /// <summary>
        /// Bit 0 is the least significant. For example, 0x22 has bits 1 and 5 set.
        /// </summary>
        private bool isBitSet(byte value, int bit)
        {
            return (value & (1 << bit)) != 0;
        }
    }
}
