/*
 * Extends the Caresens glucose download with a vendor command channel on the 1523/1524
 * characteristic. Single 8-byte commands on that channel read the meter clock and, in two halves,
 * its serial number. After the standard record transfer ends, the same channel is used to request
 * a meal flag for each downloaded record. Replies arrive as notifications, and handlers write
 * shared fields such as _deviceDateTime, _serialNumber and the record list. The async methods poll
 * those fields on a background loop until they are set, the device disconnects or a wait limit
 * ends. Meal replies are matched to records by arrival order, so replies must come back in the
 * order the requests were written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using CYVIVAN.DeviceManager.Models;

namespace CYVIVAN.DeviceManager
{
    public class DiatesseDeviceManager : CaresensDeviceManager
    {
        /// <summary>
        /// Built by SerialNoCharacteristic_ValueUpdated from two 8-character hex halves; null means
        /// no reply has arrived yet.
        /// </summary>
        string _serialNumber;
        /// <summary>
        /// Polled by the wait loop in GetDeviceDateTimeAsync and set once by the time handler,
        /// which then ignores further notifications until the next call resets it.
        /// </summary>
        bool _isDateTimeFetched;
        DateTime _deviceDateTime;
        /// <summary>
        /// Position in _glucoseRecordList of the record whose meal reply is expected next; -1 means
        /// no meal download is running, so meal replies are ignored.
        /// </summary>
        int _lastInsertedIndex = -1;
        /// <summary>
        /// Number of records that existed when the meal requests were sent; meal entries appended
        /// later sit beyond this count, so the index never reaches them.
        /// </summary>
        int _totalRecords = 0;
        /// <summary>
        /// Kept so the meal handler can be detached from the vendor characteristic once the last
        /// reply has arrived.
        /// </summary>
        ICharacteristic _taidocCharacteristic;

        public override async Task<BaseDTO> GetDeviceDateTimeAsync(CancellationToken cancellationToken)
        {
            BaseDTO result = new BaseDTO()
            {
                ErrorCode = DeviceErrorCodes.OperationFailed
            };
            try
            {
                var _mCustomTimeCharacteristic = await GetCharacteristicFromServiceAsync("00001523-1212-efde-1523-785feabcd123", "00001524-1212-efde-1523-785feabcd123");
                _isDateTimeFetched = false;
                await _mCustomTimeCharacteristic.StartUpdatesAsync(cancellationToken);
                _mCustomTimeCharacteristic.ValueUpdated += CustomTimeCharacteristic_ValueUpdated;
                // Byte 1 selects the request, 0x23 for the time, and the last byte is a
                // placeholder that is overwritten with the checksum.
                byte[] timeCommand = new byte[8] { 0x51, 0x23, 0x00, 0x00, 0x00, 0x00, 0xA3, 0x00 };
                // Sums bytes 0 to 6 inclusive: 0x51 + 0x23 + 0xA3 = 279, and 279 & 0xFF = 0x17 is
                // stored in byte 7.
                timeCommand[timeCommand.Length - 1] = (byte)CalculateOneByteCheckSum(timeCommand, 0, timeCommand.Length - 2);

                var writeResult = await _mCustomTimeCharacteristic.WriteAsync(timeCommand);
                Debug.WriteLine($"============================GetDeviceDateTimeAsync Write: {writeResult}============================");

                // Spins on a pool thread until the handler sets the flag or the link drops; the
                // loop has no limit of its own, so the time limit comes from HandleAwaitableTask.
                var dateTimeReadTask = Task.Run(() => { while (!_isDateTimeFetched && IsDeviceConnected) { } });
                await HandleAwaitableTask(dateTimeReadTask, ScanTimeout);
                // The flag is checked again because the wait may have ended through disconnection
                // rather than through a reply.
                if (_isDateTimeFetched && !dateTimeReadTask.IsFaulted && !dateTimeReadTask.IsCanceled)
                {
                    // Returns with the handler still attached; later notifications change nothing
                    // because the flag stays true.
                    result.DeviceDateTimeOffset = _deviceDateTime;
                    result.ErrorCode = DeviceErrorCodes.NoError;
                    return result;
                }
                // Reached only when no time was read, so the handler is detached before failure is
                // reported.
                _mCustomTimeCharacteristic.ValueUpdated -= CustomTimeCharacteristic_ValueUpdated;
            }
            catch (TimeoutException ex)
            {
                result.ErrorCode = DeviceErrorCodes.TimedOut;
                Debug.WriteLine($"============================{ex.Message}============================");
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"============================GetDeviceDateTimeAsync Failed : {ex.Message}============================");
            }

            return result;
        }

        public override async Task<BaseDTO> GetSerialNumberAsync()
        {
            BaseDTO result = new BaseDTO()
            {
                ErrorCode = DeviceErrorCodes.OperationFailed
            };
            try
            {
                var _mCustomTimeCharacteristic = await GetCharacteristicFromServiceAsync("00001523-1212-efde-1523-785feabcd123", "00001524-1212-efde-1523-785feabcd123");
                // Cleared so that the handler's first append starts from an empty value and the
                // wait loop sees no reply yet.
                _serialNumber = null;

                var serialNoTokenSource = new CancellationTokenSource();
                var notifySerialNoCharacteristicTask = _mCustomTimeCharacteristic.StartUpdatesAsync(serialNoTokenSource.Token);
                // Notifications must be enabled before the request is written, or the reply could
                // not be received; a faulted start is reported as DeviceNotFound.
                await HandleAwaitableTask(notifySerialNoCharacteristicTask, 20000, serialNoTokenSource);
                if (notifySerialNoCharacteristicTask.IsFaulted)
                {
                    Debug.WriteLine("============================notifySerialNoCharacteristicTask did not complete============================");
                    result.ErrorCode = DeviceErrorCodes.DeviceNotFound;
                    return result;
                }
                else if (notifySerialNoCharacteristicTask.IsCompleted)
                {
                    _mCustomTimeCharacteristic.ValueUpdated += SerialNoCharacteristic_ValueUpdated;
                    // Requests the 0x27 half only; the handler writes the 0x28 request when that
                    // reply arrives, so this one write yields both halves.
                    await _mCustomTimeCharacteristic.WriteAsync(GetTaidocSerialNoCommand(0x27));

                    var elapsedDuration = TimeSpan.FromMilliseconds(0);
                    var startTime = DateTime.Now;
                    await Task.Run(() =>
                    {
                        // Waits for 16 characters, meaning both 8-character halves, for at most 10
                        // seconds of wall-clock time, or until disconnection.
                        while (IsDeviceConnected && (_serialNumber == null || _serialNumber.Length < 16) && elapsedDuration.TotalMilliseconds < 10000)
                        {
                            elapsedDuration = DateTime.Now - startTime;
                        }
                    });
                    _mCustomTimeCharacteristic.ValueUpdated -= SerialNoCharacteristic_ValueUpdated;
                    await _mCustomTimeCharacteristic.StopUpdatesAsync();

                    // A non-null value can hold only the first 8 characters if the second reply
                    // came too late; either way the text is returned in ErrorDescription.
                    if (_serialNumber != null)
                    {
                        result.ErrorCode = DeviceErrorCodes.NoError;
                        result.ErrorDescription = _serialNumber;
                    }
                }
            }
            catch (TimeoutException ex)
            {
                result.ErrorCode = DeviceErrorCodes.TimedOut;
                Debug.WriteLine($"============================{ex.Message}============================");
                _isReading = false;
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"============================DeviceConnectionException to known device failed: {ex.Message}============================");
                _isReading = false;
                result.ErrorCode = DeviceErrorCodes.OperationFailed;
            }
            return result;
        }

        protected override async Task<DeviceObservationDTO> ReadDataAsync(ObservationType observationType, long sequenceNo = 0, DateTimeOffset lastReadingDataTime = default)
        {
            var data = await base.ReadDataAsync(observationType, sequenceNo, lastReadingDataTime);
            // Resets meal tracking after the base read returns, so a meal reply arriving
            // afterwards is ignored because the index is -1.
            _lastInsertedIndex = -1;
            _totalRecords = 0;
            return data;
        }

        /// <summary>
        /// Receives notifications from both the standard glucose characteristics and the vendor
        /// characteristic; because it is async void, its awaits run detached from whoever raised
        /// the event.
        /// </summary>
        protected override async void GlucoseDeviceCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            Debug.WriteLine($"============================Characteristic Changed: {e.Characteristic?.Name} | {e.Characteristic?.Id}============================");
            // A notification on 2A52 marks the end of the standard record transfer and starts the
            // meal phase.
            if (string.Equals(e.Characteristic.Id.ToString().ToLower(), "00002a52-0000-1000-8000-00805f9b34fb".ToLower()))
            {
                Debug.WriteLine($"============================Finished reading data! YAY!============================");
                if (_glucoseRecordList.Count > 0)
                {
                    _taidocCharacteristic = await GetCharacteristicFromServiceAsync("00001523-1212-efde-1523-785feabcd123", "00001524-1212-efde-1523-785feabcd123");
                    // Attaching this same handler to the vendor characteristic routes the meal
                    // replies into the 1524 branch below.
                    _taidocCharacteristic.ValueUpdated += GlucoseDeviceCharacteristic_ValueUpdated;
                    _lastInsertedIndex = 0;
                    _totalRecords = _glucoseRecordList.Count;
                    // Iterates over a copy because meal replies handled during these awaits append
                    // entries to _glucoseRecordList.
                    foreach (var item in _glucoseRecordList.ToList())
                    {
                        // Each record's sequence number is sent as the device-side index; the cast
                        // to int drops any higher bits of the long.
                        await GetMealValueForRecordIndex((int)item.SequenceNumber);
                    }
                }
            }
            else if (string.Equals(e.Characteristic.Id.ToString().ToLower(), "00001524-1212-efde-1523-785feabcd123".ToLower()))
            {
                // Only replies with 0x26 in byte 1 are meal answers, and each one is paired with
                // the record at _lastInsertedIndex.
                if (_lastInsertedIndex > -1 && e.Characteristic.Value[1] == 0x26)
                {
                    ExtractGlucoseMeal(e.Characteristic.Value, _glucoseRecordList, _glucoseRecordList[_lastInsertedIndex].SequenceNumber);

                    // The pre-increment moves on to the next record: with 3 records, the third
                    // reply makes the index 3, and 3 <= 3 ends the phase.
                    if (_totalRecords <= ++_lastInsertedIndex)
                    {
                        //Reset this flag to allow next reading downloaded
                        _isReading = false;
                        _readingStarted = false;
                        _lastInsertedIndex = -1;

                        if (_taidocCharacteristic != null)
                        {
                            _taidocCharacteristic.ValueUpdated -= GlucoseDeviceCharacteristic_ValueUpdated;
                        }
                    }
                }
            }
            else
            {
                // Any other characteristic is left to the Caresens parsing in the base class.
                base.GlucoseDeviceCharacteristic_ValueUpdated(sender, e);
            }
        }

        void CustomTimeCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            Debug.WriteLine($"============================_mCustomTimeCharacteristic_ValueUpdated============================");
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
        /// Day is bits 0-4 of byte 2, the month's low three bits are bits 5-7 of byte 2 and its
        /// fourth bit is bit 0 of byte 3, years since 2000 are bits 1-7 of byte 3, minute is bits
        /// 0-5 of byte 4 and hour is bits 0-4 of byte 5. For example, byte 2 = 0x4F gives day 15
        /// and month bits 2, and byte 3 = 0x31 adds 8 for month 10 and gives year 2000 + 24.
        /// </summary>
        DateTime ExtractDateTime(byte[] characteristicValue)
        {
            var day = characteristicValue[2] & 0x1F;
            var month = ((characteristicValue[2] >> 5) + ((characteristicValue[3] & 0x1) << 3));
            var year = (characteristicValue[3] >> 1) + 2000;
            var minute = characteristicValue[4] & 0x3F;
            var hour = characteristicValue[5] & 0x1F;

            // Seconds are always 0, and a field outside DateTime's ranges, such as month 0, makes
            // this constructor throw ArgumentOutOfRangeException.
            return new DateTime(year, month, day, hour, minute, 0);
        }

        /// <summary>
        /// Builds 8 hex characters from one reply and merges them into _serialNumber according to
        /// the reply type in byte 1.
        /// </summary>
        async void SerialNoCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            if (e.Characteristic != null)
            {
                var serialNumber = new StringBuilder();
                // Reads bytes 5 down to 2, padding each to two upper-case digits, so bytes 2 to 5
                // of 01 02 0A FF give "FF0A0201".
                for (int i = 5; i >= 2; i--)
                {
                    if (e.Characteristic.Value[i] < 16)
                    {
                        serialNumber.Append("0");
                    }
                    serialNumber.Append(e.Characteristic.Value[i].ToString("X"));
                }
                // The 0x27 half is stored first and the 0x28 request is sent from here; the 0x28
                // half is put in front, so the result is the 0x28 part followed by the 0x27 part.
                if (e.Characteristic.Value[1] == 0x27)
                {
                    _serialNumber += serialNumber?.ToString();
                    await e.Characteristic.WriteAsync(GetTaidocSerialNoCommand(0x28));
                }
                else if (e.Characteristic.Value[1] == 0x28)
                {
                    _serialNumber = serialNumber?.ToString() + _serialNumber;
                }
            }
        }

        async Task GetMealValueForRecordIndex(int index)
        {
            // Builds 7 bytes with the record index split into low and high bytes by Conversions,
            // then appends a checksum over all seven, giving an 8-byte command.
            var result = await _taidocCharacteristic.WriteAsync(AppendOneByteChecksumToCmd(new byte[] { 0x51, 0x26, (byte)Conversions.ConvertDataLowIndex(index), (byte)Conversions.ConvertDataHighIndex(index), 0x0, 0x0, 0xA3 }));
            Debug.WriteLine($"============================Getting meal type for index: {index} | {result}============================");
        }

        /// <summary>
        /// The top two bits of byte 5 choose the meal flag: 0x80 &gt;&gt; 6 = 2 gives AfterMeal,
        /// and 0xC5 &gt;&gt; 6 = 3 gives Control.
        /// </summary>
        void ExtractGlucoseMeal(byte[] characteristicValue, List<DeviceObservationModel> glucoseRecordList, long sequenceNo)
        {
            // For meal flags, a separate entry is created that holds only the sequence number and
            // the flag, sharing the sequence number of the measured record.
            var glucoseData = new DeviceObservationModel() { SequenceNumber = sequenceNo };
            switch (characteristicValue[5] >> 6)
            {
                case 0x01:
                    glucoseData.BloodGlucoseMoment = BloodGlucoseMoment.BeforeMeal;
                    break;
                case 0x02:
                    glucoseData.BloodGlucoseMoment = BloodGlucoseMoment.AfterMeal;
                    break;
                case 0x03:
                    // Control replies instead mark the existing record with that sequence number
                    // in place, rather than adding a new entry.
                    glucoseData = glucoseRecordList.Find(x => x.SequenceNumber == sequenceNo);
                    glucoseData.BloodGlucoseMoment = BloodGlucoseMoment.Control;
                    Debug.WriteLine($"============================Control | Glucose value: {glucoseData.ObservationValue} | Sequence no: {sequenceNo}============================");
                    break;
                default:
                    glucoseData.BloodGlucoseMoment = BloodGlucoseMoment.Other;
                    break;
            }

            // Only results that are not Control are appended, which is why the list grows during
            // the meal phase.
            if (glucoseData.BloodGlucoseMoment != BloodGlucoseMoment.Control)
            {
                glucoseRecordList.Add(glucoseData);
                Debug.WriteLine($"============================Glucose value: {glucoseData.ObservationValue} | Sequence no: {sequenceNo}============================");
            }
            Debug.WriteLine($"============================Glucose meal value: Seq No: {glucoseData.SequenceNumber} | Meal Type: {glucoseData.BloodGlucoseMoment}============================");
        }

        byte[] GetTaidocSerialNoCommand(byte type)
        {
            // Same layout as the time request with the request type in byte 1; used with 0x27 and
            // 0x28.
            byte[] getSerialNocommand = new byte[8] { 0x51, type, 0x00, 0x00, 0x00, 0x00, 0xA3, 0x00 };
            getSerialNocommand[getSerialNocommand.Length - 1] = (byte)CalculateOneByteCheckSum(getSerialNocommand, 0, getSerialNocommand.Length - 2);
            return getSerialNocommand;
        }

        /// <summary>
        /// This method will sum all the bytes and get One Byte CheckSum
        /// No Prefix or Postfix data.
        /// </summary>
        /// <param name="cmd">actual packet array</param>
        /// <param name="startIndex">start index of actual packet</param>
        /// <param name="endIndex">end index of actual packet</param>
        /// <returns></returns>
        int CalculateOneByteCheckSum(byte[] cmd, int startIndex, int endIndex)
        {
            int sum = 0;
            // endIndex is inclusive, so callers pass Length - 2 to leave out the placeholder byte,
            // or Length - 1 to include every byte.
            for (int i = startIndex; i <= endIndex; i++)
                sum += cmd[i];

            // Keeps only the low 8 bits, so a sum of 279 becomes 23.
            return sum & 0xFF;
        }

        /// <summary>
        /// Append OneByteChecksum to the existing cmd
        /// </summary>
        /// <param name="sourceCmd">The source command array</param>
        /// <returns></returns>
        byte[] AppendOneByteChecksumToCmd(byte[] sourceCmd)
        {
            // Sums the whole source array, because the checksum byte is not part of it yet.
            byte oneByteChecksum = (byte)CalculateOneByteCheckSum(sourceCmd, 0, sourceCmd.Length - 1);

            byte[] destinationCmd = new byte[sourceCmd.Length + 1];
            // Copies into a new array one byte longer and leaves the source array unchanged.
            Array.Copy(sourceCmd, destinationCmd, sourceCmd.Length);
            destinationCmd[destinationCmd.Length - 1] = oneByteChecksum;

            return destinationCmd;
        }
    }
}
