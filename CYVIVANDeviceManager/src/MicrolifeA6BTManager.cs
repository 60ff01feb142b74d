/*
 * Talks to a Bluetooth blood-pressure monitor through Plugin.BLE: it reads a serial-number string
 * from a device-information characteristic, downloads stored readings, and sends a short
 * acknowledgement frame. The download subscribes to a notify characteristic and writes a request
 * frame carrying the current local time to a write characteristic. It then waits on a
 * TaskCompletionSource that the notification handler completes once a whole frame has been
 * reassembled. Reassembly state lives in three fields shared by the handler and
 * ClearCurrentSessionFlags, and parsed readings go into the inherited record list, filtered by the
 * sequence number stored at the start of the read. Outgoing frames start 0x4D 0xFF, carry a
 * two-byte length and a command byte, and end with a byte-sum checksum.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using CYVIVAN.DeviceManager.Models;
using Xamarin.Forms.Internals;
using CYVIVAN.Nfc.Interfaces;

namespace CYVIVAN.DeviceManager
{
    /// <summary>
    ///     Implements communication with Microlife A6BT Bluetooth device
    /// </summary>
    public class MicrolifeA6BTManager : BloodPressureDeviceManager
    {
        //For current session reading state
        private int _expectedLength = 0;
        /// <summary>
        /// Reassembly buffer for one incoming frame, sized from the length field of its first
        /// notification; while it is null the continuation branch of the handler ignores packets.
        /// </summary>
        private byte[] _currentReadingBytes = null;
        /// <summary>
        /// Count of payload bytes received so far for the current frame; it grows by the full
        /// packet length even when the copy is clipped, so it can pass _expectedLength, which the
        /// completion test (&gt;=) allows.
        /// </summary>
        private int _currentReadingOffset = 0;
        /// <summary>
        /// Set by ReadDataAsync from the characteristic list; AcknowledgeReadCompleteAsync looks up
        /// its own write characteristic instead of reading this field.
        /// </summary>
        private ICharacteristic _a6btWriteCharacteristic;

        /// <summary>
        ///     Gets device serial number
        /// </summary>
        /// <returns>Returns serial no as string</returns>
        public override async Task<BaseDTO> GetSerialNumberAsync()
        {
            // Starts as OperationFailed, so a missing serial characteristic leaves the failure
            // code in place; only a successful read switches it to NoError.
            BaseDTO serialNoDTO = new BaseDTO() { ErrorCode = DeviceErrorCodes.OperationFailed };
            try
            {
                //Connect to known device
                await EstablishConnectionAsync(serialNoDTO);
                // Only DeviceNotFound stops here; any other code set by EstablishConnectionAsync
                // falls through to the service lookup.
                if (serialNoDTO.ErrorCode == DeviceErrorCodes.DeviceNotFound)
                {
                    return serialNoDTO;
                }
                //Try to read serial number
                IService deviceInfoService = await GetServiceAsync(Guid.Parse("0000180a-0000-1000-8000-00805f9b34fb"));
                // The service and characteristic ids are the 16-bit Bluetooth SIG numbers for
                // Device Information and Serial Number String, placed on the standard base UUID.
                ICharacteristic serialNoCharacteristic = await deviceInfoService.GetCharacteristicAsync(Guid.Parse("00002A25-0000-1000-8000-00805f9b34fb"));

                if (serialNoCharacteristic != null)
                {
                    var deviceSerialNoBytes = await serialNoCharacteristic.ReadAsync();
                    serialNoDTO.ErrorCode = DeviceErrorCodes.NoError;
                    // The serial number is returned in ErrorDescription, decoded as UTF-8 over the
                    // whole byte array.
                    serialNoDTO.ErrorDescription = System.Text.Encoding.UTF8.GetString(deviceSerialNoBytes, 0, deviceSerialNoBytes.Length);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"============================DeviceConnectionException to known device failed: {ex.Message}============================");
                // Resets the inherited _isReading flag on failure, as ReadDataAsync also does in
                // its own catch.
                _isReading = false;
                serialNoDTO.ErrorCode = DeviceErrorCodes.OperationFailed;
            }

            return serialNoDTO;
        }

        /// <summary>
        ///     Reads data from Microlife A6BT device
        /// </summary>
        /// <param name="observationType"></param>
        /// <param name="sequenceNo">Sequence number. Used to decide where to start reading</param>
        /// <param name="lastReadingDataTime"></param>
        /// <returns>Blood pressure observations in given sequence since last sync</returns>
        protected async override Task<DeviceObservationDTO> ReadDataAsync(ObservationType observationType, long sequenceNo, DateTimeOffset lastReadingDataTime)
        {
            // Starts as NoError; each early exit and failure path below overwrites it with
            // OperationFailed.
            DeviceObservationDTO deviceObservations = new DeviceObservationDTO() { ErrorCode = DeviceErrorCodes.NoError };

            ICharacteristic a6btReadCharacteristic = null;
            try
            {
                // Kept in a field because ReadData, run from the notification handler, compares
                // each reading's Unix time against it.
                _sequenceNumber = sequenceNo;

                //Get service
                IService sfbpService = await GetServiceAsync(Guid.Parse(BleConstants.BLE_SERVICE_SFBP_A6BT));
                if (sfbpService == null)
                {
                    deviceObservations.ErrorCode = DeviceErrorCodes.OperationFailed;
                    return deviceObservations;
                }

                //Get characteristics
                List<ICharacteristic> sfbpCharacteristics = (await GetCharacteristicsAsync(sfbpService)).ToList();
                if (sfbpCharacteristics == null || sfbpCharacteristics.Count < 1)
                {
                    deviceObservations.ErrorCode = DeviceErrorCodes.OperationFailed;
                    return deviceObservations;
                }

                //Get read characteristic
                a6btReadCharacteristic = sfbpCharacteristics.Find(x => x.Id.ToString() == "0000fff1-0000-1000-8000-00805f9b34fb");
                // Attached before notifications are started, so the handler is in place when the
                // first packet arrives; the finally block detaches it.
                a6btReadCharacteristic.ValueUpdated += A6BTReadCharacteristic_ValueUpdated;

                //Start notify updates
                var sfbpReadCharacteristicUpdatesCancellationTokenSource = new System.Threading.CancellationTokenSource();
                var notifyReadCharTask = a6btReadCharacteristic.StartUpdatesAsync(sfbpReadCharacteristicUpdatesCancellationTokenSource.Token);
                Debug.WriteLine($"============================HandleAwaitableTask called : sfbpReadCharacteristic StartUpdatesAsync============================");
                // HandleAwaitableTask bounds the wait for StartUpdatesAsync using the 20000 value
                // and the token source; false means it did not complete, while a faulted task is
                // checked separately below.
                bool taskCompleted = await HandleAwaitableTask(notifyReadCharTask, 20000, sfbpReadCharacteristicUpdatesCancellationTokenSource, false, false);
                if (!taskCompleted)
                {
                    Debug.WriteLine("============================notifyReadCharTask for fetch did not complete============================");
                    deviceObservations.ErrorCode = DeviceErrorCodes.OperationFailed;
                    return deviceObservations;
                }

                if (notifyReadCharTask.IsFaulted)
                {
                    // Handle marks each inner exception as handled after logging, so the fault is
                    // observed here and not rethrown.
                    notifyReadCharTask.Exception.Handle(exception =>
                    {
                        Debug.WriteLine($"============================sfbpReadCharacteristic notification failed: {exception.Message}============================");
                        return true;
                    });
                    deviceObservations.ErrorCode = DeviceErrorCodes.OperationFailed;
                    return deviceObservations;
                }

                // Get write characteristic
                _a6btWriteCharacteristic = sfbpCharacteristics.Find(x => x.Id.ToString() == "0000fff2-0000-1000-8000-00805f9b34fb");

                //Wait for signals
                _readingTaskCompletion = new TaskCompletionSource<bool>();

                // Read data from last sync
                byte[] syncReadingCmd = new byte[12];
                // Request frame layout: header 0x4D 0xFF, length in bytes 2 and 3, command in byte
                // 4 (0 here), six time bytes in 5 to 10, checksum in 11.
                syncReadingCmd[0] = 0x4D;
                syncReadingCmd[1] = 0xFF;

                // The length counts the command byte, the six data bytes and the checksum: 1 + 6 +
                // 1 = 8, matching the 2 that GetCommandBytes uses for a frame with no data.
                int length = 8;
                syncReadingCmd[2] = 0x0;
                syncReadingCmd[3] = (byte)length;

                syncReadingCmd[4] = 0x0;
                DateTimeOffset fromDate = DateTimeOffset.Now;
                // The time fields go both into the frame and into this array, because
                // CalculateChecksum sums the array rather than the frame; year % 100 keeps only
                // the last two decimal digits.
                byte[] data = new byte[] { (byte)(fromDate.Year % 100), (byte)(fromDate.Month), (byte)(fromDate.Day),
                    (byte)(fromDate.Hour), (byte)(fromDate.Minute), (byte)(fromDate.Second)};
                syncReadingCmd[5] = (byte)(fromDate.Year % 100);
                syncReadingCmd[6] = (byte)(fromDate.Month);
                syncReadingCmd[7] = (byte)(fromDate.Day);
                syncReadingCmd[8] = (byte)(fromDate.Hour);
                syncReadingCmd[9] = (byte)(fromDate.Minute);
                syncReadingCmd[10] = (byte)(fromDate.Second);
                // Length and command are passed separately; the checksum adds them, the fixed
                // header and the six data bytes modulo 256.
                syncReadingCmd[11] = CalculateChecksum(length, syncReadingCmd[4], data);

                // WriteCharacteristicAsync reports failure through the DTO's ErrorCode, which
                // gates the wait below.
                await WriteCharacteristicAsync(_a6btWriteCharacteristic, syncReadingCmd, deviceObservations);

                if (deviceObservations.ErrorCode == DeviceErrorCodes.NoError)
                {
                    // ReadTimeout bounds the whole transfer: when the source cancels on its own,
                    // the registration completes the wait with false.
                    _readingTaskCancellationSource = new System.Threading.CancellationTokenSource(ReadTimeout);
                    _readingTaskCancellationSource.Token.Register(() =>
                    {
                        // set boolean
                        _readingTaskCompletion?.TrySetResult(false);
                    });

                    // The handler sets true and then cancels this source; the registration's later
                    // TrySetResult(false) has no effect because the task is already completed.
                    if ((await _readingTaskCompletion.Task))
                    {
                        if (_bloodPressureRecordList?.Count > 0)
                        {
                            deviceObservations.DeviceObservations = _bloodPressureRecordList.ToList();
                            // The new sequence number is the newest reading's time in Unix
                            // seconds, capped at current UTC time. For example, a newest reading
                            // at 5000 with now at 4000 yields 4000, so a device clock running
                            // ahead cannot push the next sync past real time.
                            deviceObservations.SequenceNumber = deviceObservations.DeviceObservations.Max(x => x.ObservationDateTime).ToUnixTimeSeconds();
                            _sequenceNumber = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                            if (deviceObservations.SequenceNumber > _sequenceNumber)
                            {
                                deviceObservations.SequenceNumber = _sequenceNumber;
                            }
                        }
                        else
                        {
                            // With no new readings, the caller gets back the sequence number it
                            // passed in.
                            deviceObservations.SequenceNumber = _sequenceNumber;
                        }
                    }
                    else
                    {
                        // A timeout leaves ErrorCode at NoError, so it is turned into
                        // OperationFailed here; a code already set elsewhere is kept.
                        if (deviceObservations.ErrorCode == DeviceErrorCodes.NoError)
                        {
                            deviceObservations.ErrorCode = DeviceErrorCodes.OperationFailed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"============================ReadDataAsync failed: {ex.Message}============================");
                _isReading = false;
                deviceObservations.ErrorCode = DeviceErrorCodes.OperationFailed;
                // Releases a pending wait and stops the timeout source if the failure came after
                // the completion source was created.
                if (_readingTaskCompletion?.Task.IsCompleted == false)
                {
                    _readingTaskCompletion.TrySetResult(false);
                    _readingTaskCancellationSource?.Cancel();
                }
            }
            finally
            {
                // Drops any half-assembled frame so the next read starts from a header packet.
                ClearCurrentSessionFlags();

                //Remove callback
                if (a6btReadCharacteristic != null)
                {
                    // Detached before _readingTaskCompletion is nulled below, because the handler
                    // calls TrySetResult on it without a null check.
                    a6btReadCharacteristic.ValueUpdated -= A6BTReadCharacteristic_ValueUpdated;
                }

                //Cleanup
                _readingTaskCompletion = null;
                _readingTaskCancellationSource = null;
                _sequenceNumber = 0;
                // The readings were already copied with ToList, so clearing the shared list does
                // not affect the returned observations.
                _bloodPressureRecordList.Clear();

                //Disconnect
                if (BleDevice.State == DeviceState.Connected)
                {
                    // Each read ends by disconnecting if the device is still connected, whatever
                    // the outcome.
                    await DisconnectFromDeviceAsync();
                }
            }

            return deviceObservations;
        }

        /// <summary>
        ///     Sends read complete acknowledgement to device
        /// </summary>
        public async Task<BaseDTO> AcknowledgeReadCompleteAsync()
        {
            // Resolves the write characteristic itself and sends the six-byte frame 4D FF 00 02 03
            // 51 built by GetCommandBytes(3).
            BaseDTO baseDTO = new BaseDTO() { ErrorCode = DeviceErrorCodes.NoError };
            try
            {
                //Get write characteristic
                ICharacteristic a6btWriteCharacteristic = await GetCharacteristicFromServiceAsync(BleConstants.BLE_SERVICE_SFBP_A6BT, "0000fff2-0000-1000-8000-00805f9b34fb");

                //Send acknowledgement command
                await WriteCharacteristicAsync(a6btWriteCharacteristic, GetCommandBytes((byte)0x3), baseDTO);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"============================AcknowledgeReadCompleteAsync failed: {ex.Message}============================");
                baseDTO.ErrorCode = DeviceErrorCodes.OperationFailed;
            }

            return baseDTO;
        }

        #region Callback methods

        /// <summary>
        /// Handles the A6BT read Characteristic value updated.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event argument.</param>
        private void A6BTReadCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // Null or empty notifications are ignored; a packet whose first byte is 0x4D starts a
            // new frame, and any other packet continues the current one.
            if (e?.Characteristic?.Value?.Count() > 0)
            {
                Debug.WriteLine($"###### Recieved Data: {string.Join(", ", e.Characteristic.Value)} ######");
                if (e.Characteristic.Value[0] == 0x4D)
                {
                    if (e.Characteristic.Value.Length < 4)
                    {
                        return;
                    }
                    // Bytes 2 and 3 form the frame's length, combined by
                    // Conversions.UnsignedBytesToInt, and the payload starts at byte 4. Example: a
                    // 20-byte first packet announcing 40 copies 16 bytes and sets the offset to
                    // 16.
                    _expectedLength = Conversions.UnsignedBytesToInt(e.Characteristic.Value[3], e.Characteristic.Value[2]);
                    // A length of 0 gives an empty buffer, which completes at once below and
                    // yields no readings.
                    _currentReadingBytes = new byte[_expectedLength];
                    Array.Copy(e.Characteristic.Value, 4, _currentReadingBytes, 0, Math.Min(e.Characteristic.Value.Length - 4, _expectedLength));
                    // A header packet that already holds the whole payload sets the offset
                    // straight to the expected length, so the frame completes at once.
                    if (_expectedLength > e.Characteristic.Value.Length - 4)
                    {
                        _currentReadingOffset = e.Characteristic.Value.Length - 4;
                    }
                    else
                    {
                        _currentReadingOffset = _expectedLength;
                    }
                }
                else
                {
                    // receive data
                    if (_currentReadingBytes == null)
                    {
                        return;
                    }
                    // The copy is clipped to the space left in the buffer. Continuing the example:
                    // a second 20-byte packet fills bytes 16 to 35 (offset 36), and a third copies
                    // only 4 bytes but raises the offset to 56.
                    int copyLength = Math.Min(e.Characteristic.Value.Length, _currentReadingBytes.Length - _currentReadingOffset);
                    if (copyLength > 0)
                    {
                        Array.Copy(e.Characteristic.Value, 0, _currentReadingBytes, _currentReadingOffset, copyLength);
                    }
                    _currentReadingOffset += e.Characteristic.Value.Length;
                }

                // Once the offset reaches the announced length, the frame is parsed, the state
                // cleared, the waiting ReadDataAsync released with true, and the timeout source
                // cancelled.
                if (_currentReadingOffset >= _expectedLength)
                {
                    ReadData(_currentReadingBytes);
                    ClearCurrentSessionFlags();
                    //Set flag, process complete
                    _readingTaskCompletion.TrySetResult(true);
                    //Stop monitoring read char. Done.
                    _readingTaskCancellationSource?.Cancel();
                }
            }
        }

        #endregion
        #region Private method

        /// <summary>
        /// The payload's first byte selects the command; only command 0 is decoded, and 129, 4 and
        /// 5 are accepted with no action.
        /// </summary>
        private void ReadData(byte[] currentReadingBytes)
        {
            if (currentReadingBytes == null || currentReadingBytes.Length == 0)
            {
                return;
            }
            int command = currentReadingBytes[0] & 0xFF;
            switch (command)
            {
                case 0:
                    // Command 0 needs at least six bytes for the header fields read next.
                    if (currentReadingBytes.Length < 6)
                    {
                        break;
                    }
                    int idx = 1;
                    int sys = currentReadingBytes[idx++];
                    int dia = currentReadingBytes[idx++];
                    int pul = currentReadingBytes[idx++];
                    int month = currentReadingBytes[idx++];
                    int year = currentReadingBytes[idx++];
                    bool withIrregularity = false;
                    // Skips two more bytes to offset 8; the loop below then steps over three
                    // 7-byte blocks, so stored records start at offset 29.
                    idx += 2;
                    for(int i = 0; i < 3; i++)
                    {
                        if (!(currentReadingBytes.Skip(idx).Take(7)).All(x => x == 0))
                        {
                            var readingBytes = new byte[7];
                            Array.Copy(currentReadingBytes, idx, readingBytes, 0, Math.Min(7, currentReadingBytes.Length - idx));
                            withIrregularity = true;
                        }

                        idx += 7;
                    }

                    // Records are 7 bytes each and are read while more than 7 bytes remain past
                    // idx. With a 44-byte payload, the records at 29 and 36 are read and the loop
                    // stops at 43.
                    while (currentReadingBytes.Length > idx + 7)
                    {
                        var readingBytes = new byte[7];
                        Array.Copy(currentReadingBytes, idx, readingBytes, 0, 7);
                        var observation = MapBloodPressureReadingToObservation(readingBytes);
                        // Only readings strictly newer than the sequence number are kept; one
                        // exactly at it counts as already synced.
                        if (observation.ObservationDateTime.ToUnixTimeSeconds() > _sequenceNumber)
                        {
                            _bloodPressureRecordList.Add(observation);
                        }
                        else
                        {
                            Debug.WriteLine($"============================Not Required observation based on given sequence no: {_sequenceNumber}============================");

                        }

                        idx += 7;
                    }
                    break;
                case 129:
                    break;
                case 4:
                    break;
                case 5:
                    break;
            }
        }

        /// <summary>
        /// Maps blood-pressure reading to observation
        /// </summary>
        /// <returns>Device observation model containg blood-pressure reading</returns>
        /// <param name="bloodPressureBytes">Reading bytes.</param>
        private DeviceObservationModel MapBloodPressureReadingToObservation(byte[] bloodPressureBytes)
        {
            // A 7-byte record holds systolic, diastolic and pulse, then a day byte and an hour
            // byte whose top two bits each carry half of the month, then minute, then a year byte.
            int idx = 0;
            double systole = bloodPressureBytes[idx++] & 0xFF;
            double diastole = bloodPressureBytes[idx++] & 0xFF;
            double pulse = bloodPressureBytes[idx++] & 0xFF;
            int dayByte = bloodPressureBytes[idx++] & 0xFF;
            int monthLowBits = (dayByte & 0xC0) >> 6;
            int day = dayByte & 0x3F;
            int hourByte = bloodPressureBytes[idx++] & 0xFF;
            int monthHighBits = (hourByte & 0xC0) >> 6;
            int hour = hourByte & 0x3F;
            // Joins the two 2-bit parts into one 4-bit value, with monthHighBits as the high bits.
            // Example: byte 3 = 0xC5 gives monthLowBits=3, day=5, and byte 4 = 0x4A gives
            // monthHighBits=1, hour=10, so month = 1<<2 | 3 = 7.
            int month = monthHighBits << 2 | monthLowBits;
            int minute = bloodPressureBytes[idx++] & 0xFF;
            int yearByte = bloodPressureBytes[idx] & 0xFF;
            // Only the low six bits of the year byte count, as an offset from 2000: 0x58 masks to
            // 0x18, giving 2000 + 24.
            int year = 2000 + (yearByte & 0x3F);
            // Seconds are set to 0 and the current local offset is used; an out-of-range month,
            // day, hour or minute makes the DateTimeOffset constructor throw.
            var observation = new DeviceObservationModel()
            {
                ObservationValue = systole,
                ObservationValue1 = diastole,
                ObservationValue2 = pulse,
                ObservationType = ObservationType.Multiple,
                ObservationDateTime = new DateTimeOffset(year, month, day, hour, minute, 0, DateTimeOffset.Now.Offset)
            };
            return observation;
        }

        /// <summary>
        /// Sums the header bytes, the low byte of length, the command and each data byte in byte
        /// arithmetic, which wraps modulo 256 in the default unchecked context. For
        /// GetCommandBytes(3), 0x4D + 0xFF wraps to 0x4C, then + 2 = 0x4E and + 3 = 0x51.
        /// </summary>
        private byte CalculateChecksum(int length, int commandCode, byte[] data)
        {
            byte checksum = 0x4D;
            checksum += 0xFF;
            checksum += (byte)length;
            checksum += (byte)commandCode;
            if (data.Length > 0)
            {
                foreach (byte b in data)
                {
                    checksum += b;
                }
            }

            checksum = (byte)(checksum & 0xFF);
            return checksum;
        }

        /// <summary>
        /// Builds a frame with no data bytes, so the length field is 2 (command plus checksum) and
        /// the frame is six bytes long.
        /// </summary>
        private byte[] GetCommandBytes(byte commandCode)
        {
            byte[] bytes = new byte[] { 0x4D, 0xFF, 0x0, 0x2, commandCode, CalculateChecksum(2, commandCode, new byte[] { }) };
            return bytes;
        }


        /// <summary>
        /// Resets frame reassembly after each parsed frame and in ReadDataAsync's finally block, so
        /// the next header packet starts clean.
        /// </summary>
        private void ClearCurrentSessionFlags()
        {
            _currentReadingOffset = 0;
            _currentReadingBytes = null;
            _expectedLength = 0;
        }

        #endregion
    }
}
