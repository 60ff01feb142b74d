/*
 * Reads blood pressure records from a monitor that speaks a text-command protocol over a custom
 * BLE service. ReadDataAsync subscribes to notifications on the fff4 characteristic, writes "BT:9"
 * to fff5 and waits on a shared TaskCompletionSource. SfbpReadCharacteristic_ValueUpdated runs a
 * two-stage exchange: it keeps the last header value until a marker notification, then sends a
 * reading command and decodes each 64-bit record until the same marker comes again. The caller's
 * sequence number is used as a Unix time in seconds: only newer records are kept, and the newest
 * record time is returned as the next sequence number. Per-read fields are reset and the device
 * disconnected after every read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using CYVIVAN.DeviceManager.Models;

namespace CYVIVAN.DeviceManager
{
    /// <summary>
    /// Manages BLE blood pressure monitor device.
    /// </summary>
    public class BloodPressureDeviceManager : BleDeviceManager
    {
        /// <summary>
        /// Unix-seconds cutoff for the current read: set from the caller's sequenceNo, compared
        /// with each record's time in the handler, and reset to 0 afterwards.
        /// </summary>
        protected long _sequenceNumber = 0;
        protected List<DeviceObservationModel> _bloodPressureRecordList = new List<DeviceObservationModel>();
        /// <summary>
        /// Hex text of the last header notification before the stage marker; GetYearOffset,
        /// GetMedCheckStartIndex and GetReadingCommand all read it. The finally block does not
        /// clear it.
        /// </summary>
        private string _bt9Data = string.Empty;
        /// <summary>
        /// False in the header stage and true once the marker has been seen; it picks which switch
        /// the handler runs and is reset to false after each read.
        /// </summary>
        private bool _isBT9Complete = false;
        private int _medCheckStartIndex = -1;
        private ICharacteristic _sfbpWriteCharacteristic;
        /// <summary>
        /// Never reassigned in this class, so the switches on it always take the 24-hour path:
        /// header offset 14 and command "BT:0".
        /// </summary>
        private TimeFormate _timeFormate = TimeFormate.TIME_FORMATE_24_HRS;

        /// <summary>
        /// Returns the manufacturer-specific advertisement data as hex text in ErrorDescription,
        /// with ErrorCode NoError as the success signal; without such a record the result stays
        /// OperationFailed.
        /// </summary>
        public override async Task<BaseDTO> GetSerialNumberAsync()
        {
            var result = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };
            var bleDevice = await GetBleDeviceAsync();
            // FirstOrDefault with ?. leaves macAddressBytes null when the advertisement has no
            // manufacturer-specific record, and the length check below treats that like an empty
            // array.
            var macAddressBytes = bleDevice.AdvertisementRecords.FirstOrDefault(x => x.Type == AdvertisementRecordType.ManufacturerSpecificData)?.Data;
            if (macAddressBytes?.Length > 0)
            {
                result.ErrorDescription = Conversions.BytesToHex(macAddressBytes);
                result.ErrorCode = DeviceErrorCodes.NoError;
            }

            return result;
        }

        protected override async Task<DeviceObservationDTO> ReadDataAsync(ObservationType observationType, long sequenceNo, DateTimeOffset lastReadingDataTime)
        {
            var result = new DeviceObservationDTO { ErrorCode = DeviceErrorCodes.NoError };
            ICharacteristic sfbpReadCharacteristic = null;
            try
            {
                // The caller's sequenceNo is the Unix time in seconds of the newest record it
                // already holds.
                _sequenceNumber = sequenceNo;

                var sfbpService = await GetServiceAsync(new Guid(BleConstants.BLE_SERVICE_SFBP_A6BT));
                if (sfbpService == null)
                {
                    result.ErrorCode = DeviceErrorCodes.OperationFailed;
                    return result;
                }

                var sfbpCharacteristics = (await GetCharacteristicsAsync(sfbpService)).ToList();
                if (sfbpCharacteristics == null || sfbpCharacteristics.Count < 1)
                {
                    result.ErrorCode = DeviceErrorCodes.OperationFailed;
                    return result;
                }

                // fff4 delivers the device's notifications; if it is absent, Find returns null,
                // the next line throws, and the catch block ends the read with OperationFailed.
                sfbpReadCharacteristic = sfbpCharacteristics.Find(x => x.Id.ToString() == "0000fff4-0000-1000-8000-00805f9b34fb");

                sfbpReadCharacteristic.ValueUpdated += SfbpReadCharacteristic_ValueUpdated;
                var cancellationTokenSource = new CancellationTokenSource();
                var notifyReadCharTask = sfbpReadCharacteristic.StartUpdatesAsync(cancellationTokenSource.Token);
                Debug.WriteLine($"============================{nameof(HandleAwaitableTask)} called : {nameof(sfbpReadCharacteristic)} {nameof(ICharacteristic.StartUpdatesAsync)}============================");

                // Waits up to 20000 ms for notifications to be enabled; a timeout or a fault ends
                // the read with OperationFailed after the finally block cleans up.
                bool taskCompleted = await HandleAwaitableTask(notifyReadCharTask, timeout: 20000, cancelTokenSource: cancellationTokenSource);

                if (!taskCompleted)
                {
                    Debug.WriteLine($"============================{nameof(notifyReadCharTask)} for fetch did not complete============================");
                    result.ErrorCode = DeviceErrorCodes.OperationFailed;
                    return result;
                }

                if (notifyReadCharTask.IsFaulted)
                {
                    notifyReadCharTask.Exception.Handle((exception) =>
                    {
                        Debug.WriteLine($"============================{nameof(sfbpReadCharacteristic)} notification failed: {exception.Message}============================");
                        return true; // don't rethrow, task complete
                    });

                    result.ErrorCode = DeviceErrorCodes.OperationFailed;
                    return result;
                }

                // Held in a field because the handler later writes the reading command to it from
                // inside the notification callback.
                _sfbpWriteCharacteristic = sfbpCharacteristics.Find(x => x.Id.ToString() == "0000fff5-0000-1000-8000-00805f9b34fb");
                // Must exist before the header request is sent, since the handler may run as soon
                // as the device answers.
                _readingTaskCompletion = new TaskCompletionSource<bool>();
                await WriteCharacteristicAsync(_sfbpWriteCharacteristic, Encoding.UTF8.GetBytes("BT:9"), result);

                if (result.ErrorCode == DeviceErrorCodes.NoError)
                {
                    // Fires after ReadTimeout without notifications, because the handler calls
                    // CancelAfter on each one, and firing sets the result to false.
                    _readingTaskCancellationSource = new CancellationTokenSource(ReadTimeout);
                    _readingTaskCancellationSource.Token.Register(() => _readingTaskCompletion?.TrySetResult(false));

                    if (await _readingTaskCompletion.Task)
                    {
                        if (_bloodPressureRecordList?.Count > 0)
                        {
                            result.DeviceObservations = _bloodPressureRecordList.ToList();
                            // The newest record time in Unix seconds becomes the next sequence
                            // number, capped at the current time: records at 1000 and 1500 with
                            // now at 1400 give 1400.
                            result.SequenceNumber = result.DeviceObservations.Max(x => x.ObservationDateTime).ToUnixTimeSeconds();
                            _sequenceNumber = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                            if (result.SequenceNumber > _sequenceNumber)
                            {
                                result.SequenceNumber = _sequenceNumber;
                            }
                        }
                        else
                        {
                            // With no new records the caller's own cutoff is returned unchanged.
                            result.SequenceNumber = _sequenceNumber;
                        }
                    }
                    else if (result.ErrorCode == DeviceErrorCodes.NoError)
                    {
                        // A timeout without a write error is reported as OperationFailed, and any
                        // records received before it are dropped.
                        result.ErrorCode = DeviceErrorCodes.OperationFailed;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"============================ReadDataAsync failed: {ex.Message}============================");
                // Clears the shared _isReading flag, releases a still-pending wait with false and
                // stops the inactivity timer.
                _isReading = false;
                result.ErrorCode = DeviceErrorCodes.OperationFailed;
                if (_readingTaskCompletion?.Task.IsCompleted == false)
                {
                    _readingTaskCompletion.TrySetResult(false);
                    _readingTaskCancellationSource?.Cancel();
                }
            }
            finally
            {
                if (sfbpReadCharacteristic != null)
                {
                    sfbpReadCharacteristic.ValueUpdated -= SfbpReadCharacteristic_ValueUpdated;
                }

                // Resets per-read state so the next call starts in the header stage with an empty
                // list; _bt9Data and _sfbpWriteCharacteristic keep their last values.
                _readingTaskCompletion = null;
                _readingTaskCancellationSource = null;
                _medCheckStartIndex = -1;
                _isBT9Complete = false;
                _sequenceNumber = 0;
                _bloodPressureRecordList.Clear();

                // Every read ends by disconnecting a device that is still connected.
                if (BleDevice.State == DeviceState.Connected)
                {
                    await DisconnectFromDeviceAsync();
                }
            }

            return result;
        }

        /// <summary>
        /// Each notification is turned into hex text and compared with fixed marker values; the
        /// value F5A5F5F6F5A5F7F8 moves from the header stage to the record stage the first time it
        /// arrives and ends the read the second time.
        /// </summary>
        private async void SfbpReadCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            var readValue = Conversions.BytesToHex(e.Characteristic.Value);
            Debug.WriteLine($"============================Current Value: {readValue}============================");

            // Restarts the inactivity timeout on every notification.
            _readingTaskCancellationSource?.CancelAfter(ReadTimeout);
            if (_isBT9Complete)
            {
                switch (readValue)
                {
                    case "F5A5F5F6F5A5F7F8":
                        {
                            // Second arrival of the marker: all records have been sent, so the
                            // wait completes with true and the timer is cancelled; its callback
                            // then finds the result already set.
                            _readingTaskCompletion?.TrySetResult(true);
                            _readingTaskCancellationSource?.Cancel();
                            break;
                        }
                    // In the record stage this value and the next carry no record and are skipped.
                    case "FA5AF1F2FA5AF3F4":
                        {
                            break;
                        }
                    case "FFFFFFFFFFFFFFFF":
                        {
                            break;
                        }
                    default:
                        {
                            // A record is decoded only when it expands to exactly 64 binary
                            // digits, the layout ConvertToBloodPressureObservation expects.
                            var observationBinary = Conversions.BytesToBinary(e.Characteristic.Value);
                            if (observationBinary.Length == 64)
                            {
                                var bloodPressureObservation = ConvertToBloodPressureObservation(observationBinary);
                                // Strictly later only, so the record whose time became the
                                // caller's last sequence number is not returned again.
                                if (bloodPressureObservation.ObservationDateTime.ToUnixTimeSeconds() > _sequenceNumber)
                                {
                                    _bloodPressureRecordList.Add(bloodPressureObservation);
                                }
                                else
                                {
                                    Debug.WriteLine($"============================Not Required observation based on given sequence no: {_sequenceNumber}============================");
                                }
                            }
                            else
                            {
                                Debug.WriteLine($"============================Invalid: Length of obervationBinary is {observationBinary.Length} instead of 64============================");
                            }
                            break;
                        }
                }
            }
            else
            {
                switch (readValue)
                {
                    case "FFFFFFFFFFFFFFFF":
                        {
                            break;
                        }
                    case "FA5AF1F2FA5AF3F4":
                        {
                            // In the header stage this marker swaps in a new empty record list.
                            _bloodPressureRecordList = new List<DeviceObservationModel>();
                            break;
                        }
                    case "F5A5F5F6F5A5F7F8":
                        {
                            // The flag is set before the write so that records answering the
                            // command go through the record-stage switch. The command is written
                            // straight to fff5, so a failed write is not recorded in the result's
                            // ErrorCode.
                            _medCheckStartIndex = GetMedCheckStartIndex();
                            _isBT9Complete = true;
                            await _sfbpWriteCharacteristic.WriteAsync(Encoding.UTF8.GetBytes(GetReadingCommand()));
                            break;
                        }
                    default:
                        {
                            // Each other header-stage value overwrites the previous one, so only
                            // the last before the marker is kept.
                            _bt9Data = readValue;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Getting the starting index of medcheck readings stored in device
        /// </summary>
        /// <returns>Value of the hex byte at the graph count position of the BT9 data</returns>
        private int GetMedCheckStartIndex()
        {
            if (string.IsNullOrWhiteSpace(_bt9Data))
            {
                return 0;
            }

            // Offsets count hex characters, two per byte, so 14 is the header's eighth byte; 8 and
            // 10 apply to the other time formats.
            var startIndex = 14;
            switch (_timeFormate)
            {
                case TimeFormate.TIME_FORMATE_12_HRS:
                    {
                        startIndex = 8;
                        break;
                    }
                case TimeFormate.TIME_FORMATE_LOCAL_TIME:
                    {
                        startIndex = 10;
                        break;
                    }
            }

            // A header too short to hold the count byte falls back to zero as well.
            if (_bt9Data.Length < startIndex + 2)
            {
                return 0;
            }

            // Parses the two characters as one hex byte, e.g. "1F" gives 31; a non-hex pair makes
            // Convert.ToInt32 throw FormatException.
            return Convert.ToInt32(_bt9Data.Substring(startIndex, 2), 16);
        }

        private string GetReadingCommand()
        {
            // Without a header the 24-hour command is sent.
            if (string.IsNullOrWhiteSpace(_bt9Data))
            {
                return "BT:0";
            }

            switch (_timeFormate)
            {
                case TimeFormate.TIME_FORMATE_12_HRS:
                    {
                        return "BT:1";
                    }
                case TimeFormate.TIME_FORMATE_LOCAL_TIME:
                    {
                        return "BT:2";
                    }
            }

            return "BT:0";
        }

        /// <summary>
        /// Getting Year offset from BT9 data, by taking the 3rd and 4th character and converting them from hex into an integer
        /// </summary>
        /// <returns>Year offset value</returns>
        private int GetYearOffset()
        {
            if (string.IsNullOrWhiteSpace(_bt9Data) || _bt9Data.Length < 4)
            {
                Debug.WriteLine($"============================Failed: Year Part Read: {_bt9Data}. Using 20 as default start year============================");
                return 20;
            }

            // Characters 2-3 are the header's second byte read as hex, e.g. "14" gives 20, the
            // same as the fallback.
            var yearOffset = Convert.ToInt32(_bt9Data.Substring(2, 2), 16);
            return yearOffset;
        }

        /// <summary>
        /// 64 bit Data consist info about following values
        /// Year : bits 0-3
        /// Month : bits 4-7
        /// Day : bits 8-15
        /// Meridian : bits 16-17
        /// Type : bits 19-20
        /// Hour : bits 20-23
        /// Minutes : bits 24-31
        /// Seconds are always 0
        /// SYS hundred : bits 32-35, DIA hundred : bits 36-39
        /// SYS : bits 40-47, DIA : bits 48-55
        /// Pulse : bits 56-63
        /// </summary>
        /// <param name="observationBinary">64 binary bits data with above parts</param>
        /// <returns>Converted device observation model</returns>
        private DeviceObservationModel ConvertToBloodPressureObservation(string observationBinary)
        {
            var result = new DeviceObservationModel();

            // The 4-bit field is added to 2000 plus the header's year offset, so records can span
            // 16 years from that base.
            var year = 2000 + GetYearOffset() + Convert.ToInt32(observationBinary.Substring(0, 4), 2);
            var month = Convert.ToInt32(observationBinary.Substring(4, 4), 2);
            var day = Convert.ToInt32(observationBinary.Substring(8, 8), 2);
            // The 4-bit hour from bits 20-23 is converted to 24-hour form, passing true when the
            // two bits at 16-17 are 00.
            var hour = Conversions.ConvertHourFormatFrom12To24(Convert.ToInt32(observationBinary.Substring(20, 4), 2), Convert.ToInt32(observationBinary.Substring(16, 2), 2) == 0);
            var minutes = Convert.ToInt32(observationBinary.Substring(24, 8), 2);
            var seconds = 0;
            // The fields are taken as wall-clock time at the phone's current UTC offset and then
            // converted to UTC; a month of 0 or 13-15, or a day the month lacks, makes the
            // constructor throw ArgumentOutOfRangeException.
            result.ObservationDateTime = new DateTimeOffset(year, month, day, hour, minutes, seconds, offset: DateTimeOffset.Now.Offset).ToUniversalTime();

            // SYS is 100 times the hundreds nibble plus the byte read as two decimal digits:
            // nibble 0001 and byte 00100101 (0x25) give 100 + 25 = 125. DIA on the next line uses
            // the other nibble and byte the same way.
            result.ObservationValue = 100 * GetReadingValueFromBinary(observationBinary.Substring(32, 4)) + GetReadingValueFromBinary(observationBinary.Substring(40, 8));
            result.ObservationValue1 = 100 * GetReadingValueFromBinary(observationBinary.Substring(36, 4)) + GetReadingValueFromBinary(observationBinary.Substring(48, 8));
            // Pulse is read as a plain binary number, not digit by digit: 01001000 gives 72.
            result.ObservationValue2 = Convert.ToInt32(observationBinary.Substring(56, 8), 2);
            // Bits 19-20 give a value from 0 to 3, formatted as two hex digits, e.g. 10 becomes
            // "02".
            result.Type = Convert.ToInt32(observationBinary.Substring(19, 2), 2).ToString("X2");

            result.ObservationType = ObservationType.Multiple;

            return result;
        }

        /// <summary>
        /// Read binary data for any reading value from 64 bits in any format
        /// Convert into hexa string and convert into integer
        /// </summary>
        /// <param name="binaryValue">4 or 8 bit binary value</param>
        /// <returns>value from binary</returns>
        private int GetReadingValueFromBinary(string binaryValue)
        {
            // The bits are printed in hex and that text is parsed as decimal, so each hex digit
            // acts as one decimal digit: 0x42 reads as 42. A byte with a digit above 9, such as
            // 0x4A, fails to parse and yields 0.
            if (int.TryParse(Convert.ToInt32(binaryValue, 2).ToString("X"), out int objectValue))
            {
                return objectValue;
            }
            return 0;
        }
    }
}
