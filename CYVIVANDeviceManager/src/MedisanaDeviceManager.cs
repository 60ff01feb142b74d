/*
 * Downloads weight readings from a scale over BLE and ends every read by disconnecting.
 * ReadDataAsync enables notifications on every notifying characteristic of service 78b2, finds the
 * 8a81 write characteristic, writes command 2 with the current time, then waits on
 * _readingTaskCompletion. Each 8a21 notification parses one reading into _weightRecordList and
 * pushes back the read timeout. The wait ends when that timeout fires, which counts as failure, or
 * when the device disconnects, which counts as success only if a reading arrived. Readings not
 * newer than the given sequence number, a Unix-seconds time, are dropped, and the newest kept time
 * becomes the next sequence number.
 */
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CYVIVAN.DeviceManager.Models;

namespace CYVIVAN.DeviceManager
{
    public class MedisanaDeviceManager : BleDeviceManager
    {
        /// <summary>
        /// When true, device times differ from Unix seconds by 1262304000; the constant is
        /// subtracted when the time is written and added back when readings are parsed.
        /// </summary>
        readonly bool _supportsOffset;
        /// <summary>
        /// Filled by the notification handler during a read and cleared in the finally block, so it
        /// only holds the current read's records.
        /// </summary>
        List<DeviceObservationModel> _weightRecordList = new List<DeviceObservationModel>();
        /// <summary>
        /// Copy of the caller's sequence number, used by GetWeightData to drop readings at or
        /// before that Unix time.
        /// </summary>
        long _sequenceNumber = 0;

        /// <summary>
        /// The parameterless constructor turns the offset on.
        /// </summary>
        public MedisanaDeviceManager() : this(true)
        {
        }

        public MedisanaDeviceManager(bool supportsOffset)
        {
            _supportsOffset = supportsOffset;
        }

        protected override async Task<DeviceObservationDTO> ReadDataAsync(ObservationType observationType, long sequenceNo, DateTimeOffset lastReadingDataTime)
        {
            DeviceObservationDTO observationData = new DeviceObservationDTO()
            {
                ErrorCode = DeviceErrorCodes.NoError
            };

            IEnumerable<ICharacteristic> characteristics = null;

            try
            {
                _sequenceNumber = sequenceNo;
                var weightService = await GetServiceAsync(new Guid("000078b2-0000-1000-8000-00805f9b34fb"));
                characteristics = await GetCharacteristicsAsync(weightService);

                ICharacteristic medisanaWriteCharacteristic = null;

                foreach (var characteristic in characteristics)
                {
                    // A notification start that does not finish, or that faults, ends the read as
                    // OperationFailed; the finally block still detaches handlers and disconnects.
                    if (characteristic.CanUpdate)
                    {
                        characteristic.ValueUpdated += WeightCharacteristic_ValueUpdated;
                        var cancellationTokenSource = new CancellationTokenSource();
                        var weightCharTask = characteristic.StartUpdatesAsync(cancellationTokenSource.Token);
                        Debug.WriteLine($"============================HandleAwaitableTask called : {characteristic.Name} StartUpdatesAsync============================");
                        var taskCompleted = await HandleAwaitableTask(weightCharTask, 20000, cancellationTokenSource, false, false);
                        if (!taskCompleted)
                        {
                            Debug.WriteLine($"============================weightCharTask for {characteristic.Name} fetch did not complete============================");
                            observationData.ErrorCode = DeviceErrorCodes.OperationFailed;
                            return observationData;
                        }
                        else if (weightCharTask.IsFaulted)
                        {
                            // Handle logs each inner exception and marks it as observed.
                            weightCharTask.Exception.Handle(exception =>
                            {
                                Debug.WriteLine($"============================weightCharTask for {characteristic.Name} notification failed: {exception.Message}============================");
                                return true;
                            });
                            observationData.ErrorCode = DeviceErrorCodes.OperationFailed;
                            return observationData;
                        }
                    }
                    else if (characteristic.Id.ToString() == "00008a81-0000-1000-8000-00805f9b34fb")
                    {
                        medisanaWriteCharacteristic = characteristic;
                    }
                }

                // Created before the command is written, so that a reply or disconnect right after
                // the write has a source to complete.
                _readingTaskCompletion = new TaskCompletionSource<bool>();

                long unixTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                if (_supportsOffset)
                {
                    // For example, a current time of 1300000000 Unix seconds is sent as 37696000.
                    unixTimestamp -= 1262304000;
                }

                byte[] date = Conversions.ToInt32Le(unixTimestamp);
                // Command byte 2 followed by the four bytes returned for the timestamp.
                byte[] getRecordsCommand = new byte[] { 2, date[0], date[1], date[2], date[3] };
                await WriteCharacteristicAsync(medisanaWriteCharacteristic, getRecordsCommand, observationData);

                if (observationData.ErrorCode == DeviceErrorCodes.NoError)
                {
                    // Fires after ReadTimeout unless the notification handler pushes it back; when
                    // it fires, the wait completes with false.
                    _readingTaskCancellationSource = new CancellationTokenSource(ReadTimeout);
                    _readingTaskCancellationSource.Token.Register(() =>
                    {
                        // TrySetResult is used because the timeout, a disconnect and the error
                        // path may all try to complete the same source, and only the first attempt
                        // takes effect.
                        _readingTaskCompletion?.TrySetResult(false);
                    }, useSynchronizationContext: false);

                    // A true result comes only from DeviceDisconnected after at least one reading
                    // notification.
                    var taskCompleted = await _readingTaskCompletion.Task;
                    if (taskCompleted)
                    {
                        if (_weightRecordList?.Count > 0)
                        {
                            observationData.DeviceObservations = _weightRecordList.ToList();
                            // The newest reading's timestamp in Unix seconds is used as the
                            // sequence number.
                            observationData.SequenceNumber = _weightRecordList.Max(x => x.ObservationDateTime.ToUnixTimeSeconds());
                        }
                        else
                        {
                            // With no new readings, the caller's sequence number is returned
                            // unchanged, so the next read uses the same cutoff.
                            observationData.SequenceNumber = sequenceNo;
                        }
                    }
                    else if (observationData.ErrorCode == DeviceErrorCodes.NoError)
                    {
                        // An error already set by the write is kept; otherwise a timeout or an
                        // early disconnect is marked as failure.
                        observationData.ErrorCode = DeviceErrorCodes.OperationFailed;
                    }
                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine($"============================ReadDataAsync failed: {ex.Message}============================");
                _isReading = false;
                observationData.ErrorCode = DeviceErrorCodes.OperationFailed;
                // Completes a wait that is still pending, so nothing stays blocked on it after the
                // error.
                if (_readingTaskCompletion?.Task.IsCompleted == false)
                {
                    _readingTaskCompletion.TrySetResult(false);
                    _readingTaskCancellationSource?.Cancel();
                }
            }
            finally
            {
                if (characteristics?.Count() > 0)
                {
                    foreach (var characteristic in characteristics)
                    {
                        if (characteristic.CanUpdate)
                        {
                            characteristic.ValueUpdated -= WeightCharacteristic_ValueUpdated;
                        }
                    }
                }
                _readingTaskCompletion = null;
                _readingTaskCancellationSource = null;
                // DeviceObservations already holds its own list from ToList, so clearing here does
                // not empty the returned result.
                _weightRecordList.Clear();

                // Every read ends disconnected; because the completion source was nulled above, a
                // DeviceDisconnected call during this disconnect skips the completion step.
                if (BleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                {
                    await DisconnectFromDeviceAsync();
                }
            }
            return observationData;
        }

        public override void DeviceDisconnected()
        {
            if (_readingTaskCompletion != null)
            {
                // A disconnect completes the wait as success only if a reading notification has
                // arrived; before that, it completes with false.
                _readingTaskCompletion.TrySetResult(_readingStarted);
                _readingTaskCancellationSource?.Cancel();
                Debug.WriteLine($"============================Finished reading data! TAKAR! TAKAR! (x2)============================");
            }

            base.DeviceDisconnected();
        }

        void WeightCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // Each notification restarts the timeout, so ReadTimeout limits idle time between
            // notifications rather than the length of the whole read.
            _readingTaskCancellationSource?.CancelAfter(ReadTimeout);

            if (e.Characteristic.Id.ToString() == "00008a21-0000-1000-8000-00805f9b34fb")
            {
                _readingStarted = true;
                GetWeightData(e.Characteristic.Value);
            }
        }

        void GetWeightData(byte[] weightData)
        {
            // The time is read from bytes 5 to 8, and the weight from bytes 1 and 2 in hundredths;
            // with the Le helpers, weight bytes 0x10 0x27 give 10000, which is stored as 100.0.
            long timestamp = Conversions.FromUnsignedInt32Le(weightData, 5);
            // Start of epoch starts at 1st January 1970
            // To convert to UTC, epoch difference required
            if (_supportsOffset)
            {
                timestamp += 1262304000;
            }
            DeviceObservationModel observationData = new DeviceObservationModel
            {
                ObservationValue = Conversions.FromUnsignedInt16Le(weightData, 1) / 100.0,
                ObservationDateTime = DateTimeOffset.FromUnixTimeSeconds(timestamp),
                ObservationType = ObservationType.Weight
            };

            // The comparison is strict, so a reading whose time equals the sequence number, the
            // newest one kept last time, is skipped.
            if (observationData.ObservationDateTime.ToUnixTimeSeconds() > _sequenceNumber)
            {
                _weightRecordList.Add(observationData);
            }
            else
            {
                Debug.WriteLine($"============================Not Required observation based on given sequence no: {_sequenceNumber}============================");
            }
            Debug.WriteLine($"============================Weight Reading : {observationData.ObservationValue} Date time : {observationData.ObservationLocalDateTime} ============================");
        }
    }
}
