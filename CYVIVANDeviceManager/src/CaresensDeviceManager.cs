/*
 * Reads stored readings from a Bluetooth LE glucose meter and reads its clock. ReadDataAsync
 * discovers services, subscribes to three characteristics of service 1808 and to characteristic
 * FFF1 of service FFF0, writes a request to the 2A52 characteristic, and then waits while
 * notification handlers fill _glucoseRecordList. The collected records are deduplicated and merged
 * per sequence number before they are returned. GetDeviceDateTimeAsync needs the FFF1
 * characteristic that ReadDataAsync stores, so it can only succeed after a read has found it.
 * Handlers and waiting loops share state through fields: the stored characteristics, the
 * _isReading/_readingStarted flags, and the _isDateTimeFetched/_deviceDateTime pair.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CYVIVAN.DeviceManager.Models;
using Xamarin.Forms;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Contracts;

namespace CYVIVAN.DeviceManager
{
    /// <summary>
    /// Adds the characteristic handling for one meter family to BLEGlucometerManager, which
    /// supplies the connection, timeouts, HandleAwaitableTask and the shared reading flags and
    /// record list.
    /// </summary>
    public class CaresensDeviceManager : BLEGlucometerManager
    {
        
        /// <summary>
        /// Set by ReadDataAsync when characteristic 2A52 is found, and used by DownloadAfterAsync
        /// as the target of the download request. It keeps its value across calls, so a later read
        /// can reuse it.
        /// </summary>
        private ICharacteristic _mRACPCharacteristic;
        /// <summary>
        /// Set by ReadDataAsync from characteristic FFF1 of service FFF0. It stays null until a
        /// read has found that characteristic, and while it is null GetDeviceDateTimeAsync and
        /// DownloadAfterAsync take their fallback paths.
        /// </summary>
        private ICharacteristic _mCustomTimeCharacteristic;

        /// <summary>
        /// Written by CustomTimeCharacteristic_ValueUpdated and polled by GetDeviceDateTimeAsync.
        /// _deviceDateTime is only meaningful while this is true.
        /// </summary>
        private bool _isDateTimeFetched;
        private DateTime _deviceDateTime;
        #region Get Device Clock Functionality
        /// <summary>
        /// Result starts as OperationFailed, so every path that does not reach the success branch
        /// reports failure, including the case where no FFF1 characteristic has been stored yet.
        /// </summary>
        public async override Task<BaseDTO> GetDeviceDateTimeAsync(CancellationToken cancellationToken)
        {

            var result = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };

            try
            {
                if (_mCustomTimeCharacteristic != null)
                {
                    // The flag is reset before the handler is attached, so a value left over from
                    // an earlier call cannot be mistaken for the answer to this request.
                    _isDateTimeFetched = false;
                    await _mCustomTimeCharacteristic.StartUpdatesAsync(cancellationToken);
                    // The handler is attached before the write, so a reply that arrives straight
                    // after the write is still seen.
                    _mCustomTimeCharacteristic.ValueUpdated += CustomTimeCharacteristic_ValueUpdated;
                    var writeResult = await _mCustomTimeCharacteristic.WriteAsync(new byte[] { 0xC0, 0x03, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });

                    Debug.WriteLine($"============================GetDeviceDateTimeAsync Write: {writeResult}============================");

                    // Spins until the handler sets the flag or the device disconnects.
                    // HandleAwaitableTask bounds the wait with ScanTimeout, and its return value
                    // is ignored because the flag is checked again below.
                    var dateTimeReadTask = Task.Run(() =>
                    {
                        while (!_isDateTimeFetched && IsDeviceConnected)
                        {
                        }
                    });

                    await HandleAwaitableTask(dateTimeReadTask, ScanTimeout);

                    // Success requires that the handler actually stored a time. A disconnect ends
                    // the loop normally, but the flag is still false then, so the call fails.
                    if (_isDateTimeFetched && !dateTimeReadTask.IsFaulted && !dateTimeReadTask.IsCanceled)
                    {
                        result.DeviceDateTimeOffset = _deviceDateTime;
                        result.ErrorCode = DeviceErrorCodes.NoError;
                        return result;
                    }
                }
            }
            catch (Exception)
            {
                result.ErrorCode = DeviceErrorCodes.OperationFailed;                
            }
            finally
            {
                // The handler is detached on every path, so later FFF1 notifications cannot
                // overwrite _deviceDateTime outside this call.
                if (_mCustomTimeCharacteristic != null)
                {
                    _mCustomTimeCharacteristic.ValueUpdated -= CustomTimeCharacteristic_ValueUpdated;
                }
            }

            Debug.WriteLine($"============================GetDeviceDateTimeAsync Failed============================");
            return result;
        }

        /// <summary>
        /// Delegates unchanged to the base implementation.
        /// </summary>
        public override Task<BaseDTO> GetSerialNumberAsync()
        {
            var response = base.GetSerialNumberAsync();

            return response;
        }

        #endregion

        /// <summary>
        /// The sequence is discover services, enable notifications, send the download request, then
        /// wait for records. Each early return sets its own error code: DeviceLostPairing for
        /// discovery or GATT descriptor failures, PairingFailed for timeouts and other start
        /// errors, and DeviceDisconnected when characteristics cannot be listed or the link drops
        /// mid-read.
        /// </summary>
        protected override async Task<DeviceObservationDTO> ReadDataAsync(ObservationType observationType, long sequenceNo = 0, DateTimeOffset lastReadingDataTime = default(DateTimeOffset))
        {
            int timeout = ReadTimeout;

            var observationData = new DeviceObservationDTO();

            var serviceDiscoveryTask = BleDevice.GetServicesAsync();

            var serviceDiscoverySuccess = await HandleAwaitableTask(serviceDiscoveryTask, timeout);

            // A false result means the timeout elapsed. A faulted task means discovery threw. Both
            // are treated as lost pairing.
            if (!serviceDiscoverySuccess || serviceDiscoveryTask.IsFaulted)
            {
                Debug.WriteLine($"============================serviceDiscoveryTask did not complete============================");
                Debug.WriteLine($"============================Service Discovery Failure: {serviceDiscoveryTask?.Exception?.Message}============================");
                observationData.ErrorCode = DeviceErrorCodes.DeviceLostPairing;
                return observationData;
            }

            IReadOnlyList<IService> bleServices;
            if (serviceDiscoveryTask.IsCompleted)
            {
                bleServices = serviceDiscoveryTask.Result;
            }
            else
            {
                Debug.WriteLine($"============================serviceDiscoveryTask else============================");
                observationData.ErrorCode = DeviceErrorCodes.DeviceLostPairing;
                return observationData;
            }

            // Both sides are lowercased, so matching does not depend on the case of the GUID text.
            // If the service is absent, this block is skipped and the download step fails later
            // unless an earlier call stored _mRACPCharacteristic.
            var bloodGlucoseService = bleServices.Where(x => string.Equals(x.Id.ToString().ToLower(), "00001808-0000-1000-8000-00805f9b34fb".ToLower())).FirstOrDefault();

            if (bloodGlucoseService != null)
            {
                var bleCharacteristics = await GetCharacteristicsAsync(bloodGlucoseService);

                if (bleCharacteristics == null)
                {
                    observationData.ErrorCode = DeviceErrorCodes.DeviceDisconnected;
                    return observationData;
                }

                foreach (var characteristic in bleCharacteristics)
                {
                    // Only characteristics 2A52, 2A18 and 2A34 get notifications. Every other
                    // characteristic of the service is skipped.
                    if (!string.Equals(characteristic.Id.ToString().ToLower(), "00002a52-0000-1000-8000-00805f9b34fb".ToLower())
                        && !string.Equals(characteristic.Id.ToString().ToLower(), "00002a18-0000-1000-8000-00805f9b34fb".ToLower())
                        && !string.Equals(characteristic.Id.ToString().ToLower(), "00002a34-0000-1000-8000-00805f9b34fb".ToLower()))
                    {
                        continue;
                    }

                    if (string.Equals(characteristic.Id.ToString().ToLower(), "00002a52-0000-1000-8000-00805f9b34fb".ToLower()))
                    {
                        _mRACPCharacteristic = characteristic;
                    }

                    // Removing the handler before adding it keeps one subscription per
                    // characteristic when ReadDataAsync runs more than once on the same
                    // characteristic objects.
                    characteristic.ValueUpdated -= GlucoseDeviceCharacteristic_ValueUpdated;
                    characteristic.ValueUpdated += GlucoseDeviceCharacteristic_ValueUpdated;

                    Debug.WriteLine($"============================notify{characteristic?.Name}: Starting Notification============================");
                    var notifyCancellationTokenSource = new CancellationTokenSource();

                    var notifyCharacteristicTask = characteristic.StartUpdatesAsync(notifyCancellationTokenSource.Token);


                    // Each start is given 20000 ms, independent of ReadTimeout.
                    var startNotifySuccess = await HandleAwaitableTask(notifyCharacteristicTask, 20000, notifyCancellationTokenSource);


                    if (!startNotifySuccess)
                    {
                        Debug.WriteLine($"============================notify{characteristic?.Name}Task did not complete============================");
                        observationData.ErrorCode = DeviceErrorCodes.PairingFailed;
                        return observationData;
                    }

                    if (notifyCharacteristicTask.IsFaulted)
                    {
                        // The callback returns true for every inner exception, so nothing is
                        // rethrown. With several inner exceptions, the code set by the last one is
                        // the code returned.
                        notifyCharacteristicTask.Exception.Handle(exception =>
                        {
                            // These two exact messages are reported as DeviceLostPairing, and any
                            // other message as PairingFailed.
                            if (string.Equals(exception.Message, "GATT: WRITE descriptor value failed") || string.Equals(exception.Message, "Gatt SetCharacteristicNotification FAILED."))
                            {
                                Debug.WriteLine("============================Pairing Failure (GATT): " + exception.Message + "============================");
                                observationData.ErrorCode = DeviceErrorCodes.DeviceLostPairing;
                            }
                            else
                            {
                                Debug.WriteLine("============================Pairing Failure (Other): " + exception.Message + "============================");
                                observationData.ErrorCode = DeviceErrorCodes.PairingFailed;
                            }

                            return true;
                        });
                        return observationData;
                    }
                    Debug.WriteLine($"============================{characteristic?.Name}: Notification Started============================");
                }
            }
            // The custom service is looked up even when the glucose service was missing. The
            // literal is lowercased before comparing, so its upper-case hex still matches.
            var customService = bleServices.Where(x => string.Equals(x.Id.ToString().ToLower(), "0000FFF0-0000-1000-8000-00805f9b34fb".ToLower())).FirstOrDefault();
            if (customService != null)
            {
                var bleCharacteristics = await GetCharacteristicsAsync(customService);

                if (bleCharacteristics == null)
                {
                    observationData.ErrorCode = DeviceErrorCodes.DeviceDisconnected;
                    return observationData;
                }

                foreach (var characteristic in bleCharacteristics)
                {
                    Debug.WriteLine($"============================CustomCharacteristic: {characteristic?.Name} | {characteristic?.Id}============================");
                    // Only FFF1 is used. It is subscribed to the glucose handler, which ignores
                    // updates from any id other than the three glucose ones, so its data is read
                    // only by GetDeviceDateTimeAsync's own handler.
                    if (string.Equals(characteristic.Id.ToString().ToLower(), "0000FFF1-0000-1000-8000-00805f9b34fb".ToLower()))
                    {
                        _mCustomTimeCharacteristic = characteristic;

                        characteristic.ValueUpdated -= GlucoseDeviceCharacteristic_ValueUpdated;
                        characteristic.ValueUpdated += GlucoseDeviceCharacteristic_ValueUpdated;

                        try
                        {
                            var notifyCancellationTokenSource = new CancellationTokenSource();

                            var notifyCharacteristicTask = characteristic.StartUpdatesAsync(notifyCancellationTokenSource.Token);

                            var startNotifySuccess = await HandleAwaitableTask(notifyCharacteristicTask, 20000, notifyCancellationTokenSource);
                            if (!startNotifySuccess)
                            {
                                Debug.WriteLine($"============================notifyCustomCharacteristicTask did not complete============================");
                                observationData.ErrorCode = DeviceErrorCodes.PairingFailed;
                                return observationData;
                            }

                            if (notifyCharacteristicTask.IsFaulted)
                            {
                                // Rethrowing the task's AggregateException routes the fault into
                                // the catch block below.
                                throw notifyCharacteristicTask.Exception;
                            }
                        }
                        catch (AggregateException aggregateException)
                        {
                            Debug.WriteLine("============================Pairing Failure: " + aggregateException.Message + "============================");
                            // The message mapping and early return happen only on Android. On
                            // other platforms the exception is only logged, and the method
                            // continues to the download step.
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                aggregateException.Handle(exception =>
                                {
                                    if (string.Equals(exception.Message, "GATT: WRITE descriptor value failed") || string.Equals(exception.Message, "Gatt SetCharacteristicNotification FAILED."))
                                    {
                                        Debug.WriteLine("============================Pairing Failure (GATT): " + exception.Message + "============================");
                                        observationData.ErrorCode = DeviceErrorCodes.DeviceLostPairing;
                                    }
                                    else
                                    {
                                        Debug.WriteLine("============================Pairing Failure (Other): " + exception.Message + "============================");
                                        observationData.ErrorCode = DeviceErrorCodes.PairingFailed;
                                    }

                                    return true;
                                });
                                return observationData;
                            }
                        }
                        catch (Exception exception)
                        {
                            Debug.WriteLine("============================Pairing Failure (Unknown): " + exception.Message + "============================");
                            observationData.ErrorCode = DeviceErrorCodes.PairingFailed;
                            return observationData;
                        }
                    }
                }
            }

            bool isDownloadingComplete = false;

            // The list is cleared before the request is sent, so only records delivered for this
            // request are collected.
            _glucoseRecordList.Clear();

            // The long sequence number is narrowed to int, so only values within int range pass
            // through unchanged.
            var downLoadDataTask = DownloadAfterAsync((int)sequenceNo);

            var downLoadSuccess = await HandleAwaitableTask(downLoadDataTask, timeout);

            if (!downLoadSuccess)
            {
                observationData.ErrorCode = DeviceErrorCodes.PairingFailed;
                return observationData;
            }

            // HandleAwaitableTask returned true here, and the task's own result says whether the
            // write to 2A52 succeeded.
            isDownloadingComplete = downLoadDataTask.Result;


            if (isDownloadingComplete)
            {
                var elapsedDuration = TimeSpan.FromMilliseconds(0);
                var startTime = DateTime.Now;
                // Spins while connected and while _isReading is true. Before any record arrives,
                // the wait is capped at ReadTimeout ms from startTime. Once _readingStarted is
                // set, there is no cap, and the wait ends only when a 2A52 notification clears the
                // flags or the link drops.
                var dataReadingTask = Task.Run(() =>
                {
                    while (IsDeviceConnected && _isReading && (_readingStarted || elapsedDuration.TotalMilliseconds < ReadTimeout))
                    {
                        elapsedDuration = DateTime.Now - startTime;
                    }
                });

                await dataReadingTask;

                Debug.WriteLine($"============================Still reading: {_isReading} | Device connected: {IsDeviceConnected}============================");

                // If the loop ended by disconnection while still reading, partial records are
                // discarded and the list is not cleared.
                if (_isReading && !IsDeviceConnected)
                {
                    observationData.ErrorCode = DeviceErrorCodes.DeviceDisconnected;
                    return observationData;
                }

                _isReading = false;
                _readingStarted = false;

                // Create a query to group by SequenceNumber and BloodGlucoseMoment

                var distinctRecords =
                             (from record in _glucoseRecordList.OrderBy(x => x.SequenceNumber)
                             group record by new { SequenceNumber = record.SequenceNumber, BloodGlucoseMoment = record.BloodGlucoseMoment } into x
                             select x.First()).ToList();

                // Clearing after the copy is taken leaves the shared list empty for the next read.
                _glucoseRecordList.Clear();

                observationData.ErrorCode = DeviceErrorCodes.NoError;                
                observationData.DeviceObservations = SortObservations(distinctRecords);
            
                return observationData;
            }
            else
            {
                Debug.WriteLine($"============================Could not get data============================");
                _isReading = false;
                _readingStarted = false;
                _glucoseRecordList.Clear();
                observationData.ErrorCode = DeviceErrorCodes.PairingFailed;
                return observationData;
            }
        }




        /// <summary>
        /// Runs on each notification from the subscribed characteristics and routes by
        /// characteristic id. Any other id only logs.
        /// </summary>
        protected virtual void GlucoseDeviceCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {


            Debug.WriteLine($"============================Characteristic Changed: {e.Characteristic?.Name} | {e.Characteristic?.Id}============================");

            if (string.Equals(e.Characteristic.Id.ToString().ToLower(), "00002a52-0000-1000-8000-00805f9b34fb".ToLower()))
            {
                Debug.WriteLine($"============================Finished reading data! YAY!============================");
                // A 2A52 update ends the wait loop in ReadDataAsync by clearing both flags.
                _isReading = false;
                _readingStarted = false;
            }
            else if (string.Equals(e.Characteristic.Id.ToString().ToLower(), "00002a18-0000-1000-8000-00805f9b34fb".ToLower()))
            {
                // Setting _readingStarted lifts the ReadTimeout cap in the wait loop. Records are
                // parsed straight into the shared _glucoseRecordList.
                _readingStarted = true;
                BleDataExtract.ExtractGlucoseData(e.Characteristic, _glucoseRecordList);
            }
            else if (string.Equals(e.Characteristic.Id.ToString().ToLower(), "00002a34-0000-1000-8000-00805f9b34fb".ToLower()))
            {
                _readingStarted = true;
                BleDataExtract.ExtractGlucoseMeal(e.Characteristic, _glucoseRecordList);
            }

        }
        /// <summary>
        /// Keeps only the first non-null value after GetDeviceDateTimeAsync resets the flag. Later
        /// updates are ignored until the next reset.
        /// </summary>
        private void CustomTimeCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            Debug.WriteLine("============================_mCustomTimeCharacteristic_ValueUpdated============================");
            if (!_isDateTimeFetched)
            {
                if (e.Characteristic.Value != null)
                {
                    _deviceDateTime = ExtractDateTime(e.Characteristic.Value);
                    Debug.WriteLine($"============================BLE_CHAR_CUSTOM_TIME: {_deviceDateTime}============================");
                    _isDateTimeFetched = true;
                }
            }
        }

        /// <summary>
        /// Builds "year-month-day hour:minute" from a 16-bit value at offset 4 and 8-bit values at
        /// offsets 6 to 9, with no zero padding. For example, 3 at offset 6 and 9 at offset 7
        /// produce "-3-9". The string has no placeholders, so string.Format leaves it unchanged,
        /// and Convert.ToDateTime parses it using the current culture.
        /// </summary>
        private DateTime ExtractDateTime(byte[] characteristicValue)
        {
            string dateTime = Conversions.GetIntValue(characteristicValue, BluetoothGattFormat.FORMAT_UINT16, 4).ToString();
            dateTime += string.Format("-{0}", Conversions.GetIntValue(characteristicValue, BluetoothGattFormat.FORMAT_UINT8, 6));
            dateTime += string.Format("-{0}", Conversions.GetIntValue(characteristicValue, BluetoothGattFormat.FORMAT_UINT8, 7));
            dateTime += string.Format(" {0}", Conversions.GetIntValue(characteristicValue, BluetoothGattFormat.FORMAT_UINT8, 8));
            dateTime += string.Format(":{0}", Conversions.GetIntValue(characteristicValue, BluetoothGattFormat.FORMAT_UINT8, 9));

            return Convert.ToDateTime(string.Format(dateTime, "yyyy-MM-dd HH:mm"));
        }

        /// <summary>
        /// if multiple observation types found then add them to the same observation
        /// </summary>
        /// <param name="observations"></param>
        /// <returns></returns>
        private List<DeviceObservationModel> SortObservations(List<DeviceObservationModel> observations)
        {
            var sortedObservations = new List<DeviceObservationModel>();
            
            foreach (var observation in observations)
            {
                if (sortedObservations != null && sortedObservations.Count > 0)
                {
                    var prevObservation = sortedObservations.Where(x => x.SequenceNumber == observation.SequenceNumber).FirstOrDefault();
                    if (prevObservation != null)
                    {
                        if (observation.BloodGlucoseMoment == BloodGlucoseMoment.Observation)
                        {
                            prevObservation.ObservationValue = observation.ObservationValue;
                            prevObservation.ObservationDateTime = observation.ObservationDateTime;
                        }
                        else
                        {
                            prevObservation.BloodGlucoseMoment = observation.BloodGlucoseMoment;
                        }

                        prevObservation.Id = observation.Id;
                    }
                    else
                    {
                        // New entries are copies, so the merges above change only the returned
                        // objects and never the input records.
                        sortedObservations.Add(CopyObservationData(observation));
                    }
                }
                else
                {
                    sortedObservations.Add(CopyObservationData(observation));
                }
            }
            return sortedObservations;
        }


        /// <summary>
        /// Copies only these six properties. Any other property of the model is left at its default
        /// in the copy.
        /// </summary>
        private DeviceObservationModel CopyObservationData(DeviceObservationModel observation)
        {
            return new DeviceObservationModel
            {
                ObservationValue = observation.ObservationValue,
                ObservationDateTime = observation.ObservationDateTime,
                BloodGlucoseMoment = observation.BloodGlucoseMoment,
                ObservationUnit = observation.ObservationUnit,
                SequenceNumber = observation.SequenceNumber,
                Id = observation.Id
            };
        }

        /// <summary>
        /// Sends a download request to the stored 2A52 characteristic, with an op code built from
        /// seqNumber. It returns false when no 2A52 characteristic is stored or when the write
        /// throws.
        /// </summary>
        private async Task<bool> DownloadAfterAsync(int seqNumber)
        {
            bool success = false;

            var extractData = new BleDataExtract();

            if (_mRACPCharacteristic == null)
            {
                return false;
            }

            // Without an FFF1 characteristic, the request uses op code arguments 1 and 3.
            if (_mCustomTimeCharacteristic == null)
            {
                try
                {
                    success = await _mRACPCharacteristic.WriteAsync(extractData.GetOpCode(_mRACPCharacteristic, 1, 3, seqNumber));
                }
                catch
                {
                    success = false;
                }

                return success;
            }
            
            // Only this exact UUID switches the first op code argument to 4. Every other FFF1
            // characteristic falls through to arguments 1 and 3.
            if (_mCustomTimeCharacteristic.Uuid.ToString().ToLower() == "01020304-0506-0708-0900-0A0B0C0D0E0F".ToLower())
            {
                try
                {
                    success = await _mRACPCharacteristic.WriteAsync(extractData.GetOpCode(_mRACPCharacteristic, 4, 3, seqNumber));
                }
                catch
                {
                    success = false;
                }

                return success;
            }
            try
            {
                success = await _mRACPCharacteristic.WriteAsync(extractData.GetOpCode(_mRACPCharacteristic, 1, 3, seqNumber));
            }
            catch
            {
                success = false;
            }

            return success;
        }

        
    }
}
