/*
 * Reads a serial number and blood glucose records over NFC from two kinds of meter, chosen on each
 * call by one byte of the tag id. One kind answers one record per exchange with status byte 0. The
 * other answers four 7-byte records per framed command with status byte 221 and a trailing
 * checksum. IsDeviceST is the shared state: CheckIfDeviceST sets it at the start of every public
 * operation, and the command builders, the parsing branches and Checksum all read it afterwards.
 * GetMeasurementsAsync connects, works out a starting record and whether the ring of 730 records
 * has wrapped, decodes records into a DeviceObservationDTO until a stop condition is met, then
 * closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CYVIVAN.DeviceManager.Models;
using Xamarin.Forms;

namespace CYVIVAN.DeviceManager
{
    /// <summary>
    /// Adds meter-specific commands and record decoding to the base NFC manager, using the base's
    /// _nfcHelper for connect, transceive and close.
    /// </summary>
    public class MenariniGlucofixManager : NfcDeviceManager
    {
        /// <summary>
        /// True when byte 6 of the tag id equals 2. It is set only by CheckIfDeviceST and decides
        /// command format, status byte position, record layout and checksum range for everything
        /// that runs after it.
        /// </summary>
        public bool IsDeviceST { get; private set; }
        

        /// <summary>
        /// Returns the serial number as text in ErrorDescription, with ErrorCode NoError, once a
        /// status byte matches. After eight mismatched replies it returns the initial
        /// OperationFailed response. After eight exceptions it returns null. A connection attempt
        /// that leaves IsConnected false without throwing does not count toward either limit.
        /// </summary>
        public override async Task<BaseDTO> GetSerialNumberAsync()
        {
            BaseDTO response = new BaseDTO { ErrorCode = DeviceErrorCodes.OperationFailed };
            int retries = 0;
            bool exit = false;
            while (!exit)
            {
                try
                {
                    // Re-evaluated on each attempt, so the command and offsets below always match
                    // the tag currently in the field.
                    CheckIfDeviceST();


                    await Task.Delay(20); //Wait for the user to press the nfc button

                    await _nfcHelper.ConnectAsync();
                    if (_nfcHelper.IsConnected)
                    {
                        // Defaults for the framed variant: status is checked at byte 1 against 221
                        // (-35 reinterpreted as an unsigned byte), and the eight serial bytes are
                        // read from index 10 down to index 3.
                        int startIndex = 10;
                        int successIndex = 1;
                        byte successByte = (byte)Convert.ToSByte(-35);
                        var barcodeCmd = new byte[] {2, (byte) Convert.ToSByte(-94), 43, 16, 11, (byte) Convert.ToSByte(-86), 15, 0, 0, 0, 0, 0, 0, 0, 0, 15, 11};
                        if (IsDeviceST)
                        {
                            // The other variant reads block 0 and expects status 0 at byte 0, with
                            // serial bytes from index 8 down to index 1.
                            startIndex = 8;
                            successIndex = 0;
                            successByte = 0;
                            barcodeCmd = GetCommandForST(0, 1);
                        }

                        var barcodeResult = await _nfcHelper.TransceiveAsync(barcodeCmd);

                        Debug.WriteLine("NFC", $">>>> Barcode Transceive Successful");

                        // A wrong status byte is not treated as an error. It consumes one retry
                        // and the loop sends the command again.
                        if (barcodeResult[successIndex] == successByte)
                        {
                            exit = true;
                            // The eight bytes are taken in reverse order, and each becomes
                            // uppercase hex without zero padding. For example, 0x41 gives "41" but
                            // 0x05 gives "5", so the concatenated string can be shorter than 16
                            // characters before ConvertHexToString turns it into text.
                            var barcodebytes = new[]
                            {
                        Conversions.UnsignedByteToInt(barcodeResult[startIndex]).ToString("X"),
                        Conversions.UnsignedByteToInt(barcodeResult[--startIndex]).ToString("X"),
                        Conversions.UnsignedByteToInt(barcodeResult[--startIndex]).ToString("X"),
                        Conversions.UnsignedByteToInt(barcodeResult[--startIndex]).ToString("X"), // 4th
                        Conversions.UnsignedByteToInt(barcodeResult[--startIndex]).ToString("X"),
                        Conversions.UnsignedByteToInt(barcodeResult[--startIndex]).ToString("X"),
                        Conversions.UnsignedByteToInt(barcodeResult[--startIndex]).ToString("X"),
                        Conversions.UnsignedByteToInt(barcodeResult[--startIndex]).ToString("X") // 8th
                    };

                            var serialNo = Conversions.ConvertHexToString(string.Concat(barcodebytes));

                            Debug.WriteLine("NFC", $">>>> Serial No: {serialNo}");
                            _nfcHelper.CloseConnection();
                            response.ErrorCode = DeviceErrorCodes.NoError;
                            response.ErrorDescription = serialNo;
                            return response;
                        }

                        // Counts mismatched status replies. The eighth one ends the method with
                        // the OperationFailed response built at the start.
                        if (++retries == 8)
                        {
                            exit = true;
                            _nfcHelper.CloseConnection();
                            return response;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions share the same counter as mismatched replies, so any mix of eight
                    // failures stops the loop.
                    retries = retries + 1;
                    try
                    {
                        // Closing is itself guarded because the connection may already be broken.
                        // A failure here is only logged.
                        _nfcHelper.CloseConnection();
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("NFC", $">>>> Barcode Transceive Failed: {e.Message}");
                    }

                    if (retries == 8)
                    {
                        exit = true;
                        // This path returns null rather than the error response, so callers must
                        // handle both.
                        return null;
                    }
                    Debug.WriteLine("NFC", $">>>> Barcode Transceive Attempt Failed: {retries}");
                }
            }
            return response;
        }


        /// <summary>
        /// Reads noOfRecords records starting at the given record number, with no previous reading
        /// to stop at. observationType is not used.
        /// </summary>
        public override async Task<DeviceObservationDTO> GetObservationsFromDeviceAsync(long startIndex, int noOfRecords, ObservationType observationType)
        {
            // Passing -1 and a default DateTimeOffset marks this as a full read. ToUnixTimeSeconds
            // of the default value is negative, so isPartialRead becomes false.
            return await GetMeasurementsAsync((int)startIndex, noOfRecords, -1, default(DateTimeOffset));
        }


        /// <summary>
        /// Incremental read: up to 1000 records starting from record 1, using the last known index
        /// and timestamp to skip or stop at data already downloaded. observationType is not used.
        /// </summary>
        public override async Task<DeviceObservationDTO> GetObservationsFromDeviceAsync(long lastReadingIndex, DateTimeOffset lastReadingDataTime, ObservationType observationType)
        {
            return await GetMeasurementsAsync(1, 1000, (int)lastReadingIndex, lastReadingDataTime);
        }


        /// <summary>
        /// Gets Menarini NFC Tag based blood glucose readings
        /// </summary>
        /// <param name="noOfRecords">Number of Measurements allowed to get at one time</param>
        /// <returns>Parsed Reading objects</returns>
        async Task<DeviceObservationDTO> GetMeasurementsAsync(int startIndex, int noOfRecords, int lastReadingIndex, DateTimeOffset lastReadingDataTime)
        {
            // Must run before anything else because index selection, command format and Checksum
            // all depend on IsDeviceST.
            CheckIfDeviceST();

            // For the single-record variant, an incremental read resumes at the last read index.
            // Every other case starts at startIndex, and the ST block below may still replace this
            // value.
            int index = (IsDeviceST && lastReadingIndex != -1) ? lastReadingIndex : startIndex;
            var measurementData = new DeviceObservationDTO();

            try
            {
                await _nfcHelper.ConnectAsync();

                if (_nfcHelper.IsConnected)
                {
                    bool exit = false;
                    measurementData.DeviceObservations = new List<DeviceObservationModel>();
                    Debug.WriteLine("GetMeasurements", ">>>> Meter Download Begins");
                    string dateTimeString = "";
                    int tries = 0;
                    bool isFirstRound = true;
                    int gluRecordIndex = 0;
                    bool isMeterFull = false;

                    // Any timestamp after the Unix epoch counts as a previous reading, which
                    // enables the wraparound probe below on incremental reads.
                    bool isPartialRead = lastReadingDataTime.ToUnixTimeSeconds() > 0;
                    if (IsDeviceST)
                    {
                        string recordValue = null;
                        try
                        {
                            //Get First Command for 1 block for ST
                            byte[] part2LastIndex = await _nfcHelper.TransceiveAsync(GetCommandForST(6, 1));

                            // The record counter is built from bytes 6, 7 and 8 as unpadded hex
                            // text, and the next step parses that text as a decimal number. For
                            // example, bytes 0x00, 0x01, 0x25 give "0125", which becomes 125. A
                            // byte with a hex letter makes the parse throw, and the counter falls
                            // back to 0.
                            if (part2LastIndex[0] == 0)
                            {
                                recordValue = Conversions.UnsignedByteToInt(part2LastIndex[6]).ToString("X") + Conversions.UnsignedByteToInt(part2LastIndex[7]).ToString("X") + Conversions.UnsignedByteToInt(part2LastIndex[8]).ToString("X");
                            }
                            Debug.WriteLine($"ST result after first command: {recordValue}");

                            //Get the number of records from the meter
                            try
                            {
                                // If the status byte was not 0, recordValue is still null, and
                                // Convert.ToInt32 of a null string returns 0, so the meter is
                                // treated as empty.
                                gluRecordIndex = Convert.ToInt32(recordValue);
                                if (lastReadingIndex == -1)
                                {
                                    index = gluRecordIndex;
                                }
                            }
                            catch (Exception exception)
                            {
                                gluRecordIndex = 0;
                            }

                            // Runs on a full read, or on an incremental read whose stored counter
                            // is below the last read index. It reads the slot just after the
                            // newest record. A blank slot (byte 1 equal to 255) means the
                            // 730-record ring has not wrapped yet. Anything else sets isMeterFull.
                            if (lastReadingIndex == -1 || (isPartialRead && gluRecordIndex < lastReadingIndex))
                            {
                                //Check if we have been fed with the Empty meter records (meter with 44bit for empty)
                                int currentFailedIndex = 10;
                                // hexaddress is only used in the log line below. The address
                                // actually probed is GetIndexForST(gluRecordIndex + 1). For
                                // example, a counter of 125 gives address 260.
                                string hexaddress = currentFailedIndex.ToString("X");
                                while (hexaddress.Length < 4)
                                {
                                    hexaddress = 0 + hexaddress;
                                }
                                try
                                {
                                    await Task.Delay(40);
                                    Debug.WriteLine($"NFCLOG-ST >>>> Send get 2 blocks command for address {hexaddress}");
                                    var recordResponse = await _nfcHelper.TransceiveAsync(GetCommandForST(GetIndexForST(gluRecordIndex + 1), 1));
                                    if (recordResponse[0] != 0)
                                    {
                                        Debug.WriteLine($"NFCLOG-ST >>>> first result corrupted, invalid or empty");
                                    }
                                    else
                                    {
                                        if (recordResponse[1] != (byte)Convert.ToSByte(-1))
                                        {
                                            isMeterFull = true;
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Debug.WriteLine($"NFCLOG-ST ExceptionMessage: {e.Message}");
                                }
                            }

                            // On a full read, a wrapped ring starts from the newest record and
                            // continues into the oldest ones. An unwrapped ring starts at record
                            // 1.
                            if (lastReadingIndex == -1)
                            {
                                if (isMeterFull)
                                {
                                    index = gluRecordIndex;
                                }
                                else
                                {
                                    index = 1;
                                }
                            }
                        }
                        catch (Exception exception1)
                        {
                            Debug.WriteLine($"ST failed: {exception1.Message}");
                            measurementData.ErrorCode = DeviceErrorCodes.OperationFailed;
                            // The error code is set before rethrowing. The outer catch swallows
                            // the exception, so the caller receives the DTO with OperationFailed
                            // and an empty observation list.
                            throw;
                        }
                    }

                    //When no data on the meter
                    if (IsDeviceST && gluRecordIndex < 1 && !(gluRecordIndex == 0 && isMeterFull))
                    {
                        exit = true;
                        measurementData.ErrorCode = DeviceErrorCodes.NoError;
                        measurementData.LastReadIndex = 0;
                    }


                    // adjustedIndex is the record number actually addressed, and it wraps back
                    // after 730. index keeps counting up and drives the stop conditions below.
                    var adjustedIndex = index;
                    while (!exit)
                    {
                        // Each single-record address is 2 * n + 8, so record 1 is at 10. The
                        // framed variant instead uses the raw index as its address.
                        var recordStart = GetIndexForST(adjustedIndex);

                        var startAddressInt = IsDeviceST ? recordStart : index;
                        var hexaddress = startAddressInt.ToString("X");
                        // Left-pads the address to four hex digits so the substrings below always
                        // yield a high byte (characters 0–1) and a low byte (characters 2–3).
                        while (hexaddress.Length < 4)
                        {
                            hexaddress = 0 + hexaddress;
                        }
                        try
                        {
                            await Task.Delay(40);

                            byte[] response2;
                            if (IsDeviceST)
                            {
                                Debug.WriteLine("NFCLOG-ST", $"Send get 2 blocks command for address {hexaddress}");
                                response2 = await _nfcHelper.TransceiveAsync(GetCommandForST(recordStart, 1));
                            }
                            else
                            {
                                Debug.WriteLine("NFCLOG", $"Send get 4 record command for address {hexaddress}");
                                // The framed command carries the low byte then the high byte of
                                // the address. Its next-to-last byte is high + 16 + low, truncated
                                // to one byte. For example, address 0x0102 gives bytes 0x02, 0x01
                                // and 1 + 16 + 2 = 19.
                                response2 = await _nfcHelper.TransceiveAsync(new byte[] {2, (byte) Convert.ToSByte(-94), 43, 16, 11, (byte) Convert.ToSByte(-86), 16, Convert.ToByte(hexaddress.Substring(2, 2).Trim(), 16), Convert.ToByte(hexaddress.Substring(0, 2).Trim(), 16), 0, 0, 0, 0, 0, 0, (byte) (Convert.ToInt32(hexaddress.Substring(0, 2).Trim(), 16) + 16 + Convert.ToInt32(hexaddress.Substring(2, 2).Trim(), 16)), 31});
                            }

                            //variable to determine whether to skip to next record
                            var isNotFull = false;
                            //variable to scroll through blocks in the record
                            var scrollBlock = 3;
                            // The single-record variant only needs status 0 here, because its
                            // checksum is tested just below. The framed variant needs status 221
                            // at byte 1 and a valid checksum before any record is read.
                            if ((IsDeviceST && response2[0] == 0) || (!IsDeviceST && response2[1] == (byte) Convert.ToSByte(-35) && Checksum(response2)))
                            {
                                // A bad single-record checksum skips that record by advancing both
                                // counters. This does not count as a retry, and the wraparound and
                                // end checks below still run.
                                if (IsDeviceST && !Checksum(response2))
                                {
                                    ++adjustedIndex;
                                    ++index;
                                }
                                else
                                {
                                    // The framed reply holds records at offsets 3, 10, 17 and 24
                                    // (7 bytes each). The single-record variant forces scrollBlock
                                    // to 1 and then to 28, so it decodes exactly one record per
                                    // exchange.
                                    while (scrollBlock < 28 && !exit)
                                    {
                                        //Check if Record Block 3 & 4 are empty
                                        if (!IsDeviceST && response2[scrollBlock] == (byte) Convert.ToSByte(-1) && response2[scrollBlock + 1] == (byte) Convert.ToSByte(-1))
                                        {
                                            // Two 255 bytes mark the end of stored data. isNotFull
                                            // then ends the download in the check after this loop.
                                            isNotFull = true;
                                            break;
                                        }

                                        //Check if blocknot empty
                                        if (!IsDeviceST && response2[scrollBlock] == 0 && response2[scrollBlock + 1] == 0 && response2[scrollBlock + 2] == 0 && response2[scrollBlock + 3] == 0 && response2[scrollBlock + 4] == 0)
                                        {
                                            // A slot whose first five bytes are all zero holds no
                                            // reading and is skipped without advancing the record
                                            // counters.
                                            scrollBlock = scrollBlock + 7;
                                            continue;
                                        }

                                        var measurement = new DeviceObservationModel();
                                        scrollBlock = IsDeviceST ? 1 : scrollBlock;
                                        // Assuming HexToBinary yields an 8-character bit string,
                                        // the first byte holds the unit flag in its top bit and a
                                        // two-digit year in the remaining seven bits. The year is
                                        // later prefixed with "20".
                                        var year = Convert.ToInt32(Conversions.HexToBinary((Conversions.UnsignedByteToInt(response2[scrollBlock])).ToString("X")).Substring(1, 7), 2).ToString();
                                        if (Convert.ToInt32(Conversions.HexToBinary((Conversions.UnsignedByteToInt(response2[scrollBlock])).ToString("X")).Substring(0, 1), 2).ToString().Equals("1"))
                                        {
                                            measurement.ObservationUnit = "mg/dL";
                                        }
                                        else
                                        {
                                            measurement.ObservationUnit = "mmol/L";
                                        }
                                        // The second byte holds the month in its high four bits,
                                        // followed by four single flag bits. Those four bits are
                                        // concatenated in order for GetMomentFromFlag.
                                        var month = Convert.ToInt32(Conversions.HexToBinary((Conversions.UnsignedByteToInt(response2[scrollBlock + 1])).ToString("X")).Substring(0, 4), 2).ToString();

                                        if (month.Length == 1)
                                        {
                                            month = "0" + month;
                                        }

                                        var exercise = Convert.ToInt32(Conversions.HexToBinary((Conversions.UnsignedByteToInt(response2[scrollBlock + 1])).ToString("X")).Substring(4, 1), 2).ToString();
                                        var fishbone = Convert.ToInt32(Conversions.HexToBinary((Conversions.UnsignedByteToInt(response2[scrollBlock + 1])).ToString("X")).Substring(5, 1), 2).ToString();
                                        var fish = Convert.ToInt32(Conversions.HexToBinary((Conversions.UnsignedByteToInt(response2[scrollBlock + 1])).ToString("X")).Substring(6, 1), 2).ToString();
                                        var check = Convert.ToInt32(Conversions.HexToBinary((Conversions.UnsignedByteToInt(response2[scrollBlock + 1])).ToString("X")).Substring(7, 1), 2).ToString();
                                        // Byte +3 then byte +2 form a 16-bit string: bits 0–5 are
                                        // minutes, 6–10 hours, and 11–15 the day. For example,
                                        // 0x1E then 0x8F gives "0001111010001111", which decodes
                                        // to minute 7, hour 20, day 15.
                                        dateTimeString = Conversions.HexToBinary((Conversions.UnsignedByteToInt(response2[scrollBlock + 3])).ToString("X")) + Conversions.HexToBinary((Conversions.UnsignedByteToInt(response2[scrollBlock + 2])).ToString("X"));
                                        var date = Convert.ToInt32(dateTimeString.Substring(11, 5), 2).ToString();

                                        if (date.Length == 1)
                                        {
                                            date = "0" + date;
                                        }
                                        var hours = Convert.ToInt32(dateTimeString.Substring(6, 5), 2).ToString();

                                        if (hours.Length == 1)
                                        {
                                            hours = "0" + hours;
                                        }

                                        var min = Convert.ToInt32(dateTimeString.Substring(0, 6), 2).ToString();

                                        if (min.Length == 1)
                                        {
                                            min = "0" + min;
                                        }

                                        // Glucose versus control is taken from the second bit of
                                        // the first byte. 0 means Glu, and anything else means
                                        // Ctl.
                                        measurement.Type = Convert.ToInt32(Conversions.HexToBinary((Conversions.UnsignedByteToInt(response2[scrollBlock])).ToString("X")).Substring(1, 1), 2).ToString();
                                        Debug.WriteLine("NFCKETONE", $"ctl  {measurement.Type}");

                                        if (measurement.Type.Equals("0"))
                                        {
                                            measurement.Type = "Glu";
                                        }
                                        else
                                        {
                                            measurement.Type = "Ctl";
                                        }

                                        var data4 =
                                            (Conversions.UnsignedByteToInt(response2[scrollBlock + 4])).ToString();
                                        int data5 = (Conversions.UnsignedByteToInt(response2[scrollBlock + 5]));
                                        var data6 =
                                            (Conversions.UnsignedByteToInt(response2[scrollBlock + 6])).ToString();
                                        string readingValue = "";

                                        // Byte +5 selects how bytes +4 and +6 combine as decimal
                                        // strings. With 32 they are joined as an integer, so 1 and
                                        // 20 give "120". With 46 a point is inserted, so 6 and 5
                                        // give "6.5". With any other value the string stays empty,
                                        // the parse below throws, and the same address is retried.
                                        if (data5 == 32)
                                        {
                                            readingValue = data4 + data6;
                                        }
                                        else if (data5 == 46)
                                        {
                                            readingValue = data4 + "." + data6;
                                        }

                                        if (measurement.ObservationUnit.Equals("mg/dL"))
                                        {
                                            measurement.ObservationValue = Convert.ToInt32(readingValue.Trim(), 10);
                                        }
                                        else
                                        {
                                            // mmol/L values are rounded to one decimal place. For
                                            // example, 6.54 becomes 65.4, then 65, then 6.5.
                                            measurement.ObservationValue = (double)Math.Round((10 * float.Parse(readingValue.Trim(), CultureInfo.InvariantCulture)), 0) / 10;
                                        }

                                        measurement.BloodGlucoseMoment = GetMomentFromFlag(exercise + fishbone + fish + check);


                                        Debug.WriteLine("NFC", measurement.Type + (readingValue + " (" + measurement.ObservationValue + "), " + measurement.ObservationUnit + "," + measurement.BloodGlucoseMoment + "," + year + month + date + "," + hours + min));
                                        // The sequence number is assigned before the counters
                                        // advance, so LastReadIndex always names a record that was
                                        // actually decoded.
                                        measurement.SequenceNumber = adjustedIndex++;
                                        index++;
                                        // An impossible date throws here, before the record is
                                        // stored. That is counted as a failed try and the same
                                        // address is read again. The value is built without a
                                        // kind, so ToUniversalTime treats it as local time.
                                        measurement.ObservationDateTime = new DateTime(Convert.ToInt32("20" + year), Convert.ToInt32(month), Convert.ToInt32(date), Convert.ToInt32(hours), Convert.ToInt32(min), 0).ToUniversalTime();
                                        // A decoded record resets the retry counter, so the
                                        // eight-try limit applies only to consecutive failures.
                                        tries = 0;
                                        measurement.ObservationType = ObservationType.Glucose;

                                        // For the framed variant, a record matching the last known
                                        // timestamp is not stored. If no higher last index is
                                        // known, the download stops here. Otherwise reading jumps
                                        // to the record after lastReadingIndex, and scrollBlock 28
                                        // abandons the rest of this reply.
                                        if (!IsDeviceST && measurement.ObservationDateTime == lastReadingDataTime)
                                        {
                                            if (lastReadingIndex == -1 || lastReadingIndex < adjustedIndex)
                                            {
                                                exit = true;
                                                measurementData.ErrorCode = DeviceErrorCodes.NoError;
                                                measurementData.LastReadIndex = -1;
                                            }
                                            else
                                            {
                                                adjustedIndex = lastReadingIndex + 1;
                                                index = adjustedIndex;
                                                scrollBlock = 28;
                                            }
                                        }
                                        else
                                        {
                                            measurementData.DeviceObservations.Add(measurement);
                                            measurementData.ErrorDescription = measurementData.DeviceObservations.Count.ToString();
                                            // The framed variant never lets LastReadIndex fall
                                            // below the index passed in for an incremental read.
                                            measurementData.LastReadIndex = (!IsDeviceST && lastReadingIndex > measurement.SequenceNumber) ? lastReadingIndex : (int)measurement.SequenceNumber;
                                        }

                                        Debug.WriteLine("Reading",
                                            $">>>> Type: {measurement.Type}, Value: {readingValue}({measurement.ObservationValue} {measurement.ObservationUnit}), BloodGlucoseMoment: {measurement.BloodGlucoseMoment}, DateTime: {measurement.ObservationDateTime}");

                                        //Check if it is the first record parsed so as to determine the last device date time
                                        if (isFirstRound)
                                        {
                                            isFirstRound = false;
                                            measurementData.LatestSequenceDateTime = measurement.ObservationTime;
                                        }

                                        //If measurements are equal to the configured number, stop here
                                        if (measurementData.DeviceObservations.Count == noOfRecords)
                                        {
                                            exit = true;
                                            measurementData.ErrorCode = DeviceErrorCodes.NoError;
                                            if (!IsDeviceST)
                                            {
                                                measurementData.LastReadIndex = -1;
                                            }
                                        }
                                        else
                                        {
                                            if (IsDeviceST)
                                            {
                                                scrollBlock = 28;
                                            }
                                            else
                                            {
                                                scrollBlock = scrollBlock + 7;
                                            }

                                        }
                                    }

                                }

                                Debug.WriteLine($"===========================>>>> MeterDownloaded: download in progress {measurementData.DeviceObservations.Count}");
                                // When the ring has wrapped, reading continues past 730 and
                                // adjustedIndex restarts at index % 730. For example, with counter
                                // 125, records 125 to 730 are read, then index 731 addresses
                                // record 1, and so on until index reaches 855. At that point the
                                // ring has been read in full and the next branch ends the
                                // download.
                                if (isMeterFull && gluRecordIndex != 730 && index < (730 + gluRecordIndex))
                                {
                                    if (index > 730)
                                    {
                                        adjustedIndex = index % 730;
                                    }
                                }
                                else if
                                (
                                    index > 730 ||
                                    isNotFull ||
                                    IsDeviceST &&
                                    (
                                        (gluRecordIndex > 0 && index > gluRecordIndex) || gluRecordIndex == 0 &&
                                        !isMeterFull
                                    )
                                )
                                {
                                    exit = true;
                                    measurementData.ErrorCode = DeviceErrorCodes.NoError;
                                    if (!IsDeviceST)
                                    {
                                        measurementData.LastReadIndex = -1;
                                    }
                                }
                            }
                            else
                            {
                                if (IsDeviceST)
                                {
                                    Debug.WriteLine("NFCLOG-ST", $">>>> 1 risult corrupted or invalid retry= {tries}");
                                }
                                else
                                {
                                    Debug.WriteLine("NFCLOG", $">>>> 4 results corrupted or invalid retry= {tries}");
                                }

                                // An invalid reply is retried at the same address. Eight
                                // consecutive failures end the loop and keep whatever records were
                                // already collected.
                                if (++tries == 8)
                                {
                                    exit = true;
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            Debug.WriteLine("NFCLOG", $">>>> Exception = {exception.Message}");
                            if (++tries == 8)
                            {
                                exit = true;
                            }
                            else
                            {
                                // An exception also retries the same address. The tries counter is
                                // shared with invalid replies.
                                continue;
                            }
                        }
                    }

                    // Closes the connection after a normal loop exit. The check further below
                    // covers paths that leave through the outer catch.
                    _nfcHelper.CloseConnection();
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("NFCLOG", e.ToString());
                Debug.WriteLine("NFCLOG", e.Message);
            }
            Debug.WriteLine("NFCLOG", $"Received index for={index} lastRecordIndex={startIndex}");
            if (index > startIndex)
            {
                Debug.WriteLine("NFCLOG", $"Last Index Downloaded Correctly { index - 4 }");
            }

            Debug.WriteLine("===========================>>>> MeterDownloadComplete");
            // Closes the connection only if it is still open, so a failure partway through does
            // not leave the tag connected.
            if (_nfcHelper.IsConnected)
            {
                _nfcHelper.CloseConnection();
            }

            return measurementData;
        }


        /// <summary>
        /// The four flag bits, read as a binary number, pick the moment. If the third bit is set
        /// and the second is clear (2, 3, 10, 11), the result is BeforeMeal. If the second is set
        /// and the third is clear (4, 5, 12, 13), it is AfterMeal. If both are set or both are
        /// clear, it is Other. The first and last bits do not affect the result.
        /// </summary>
        BloodGlucoseMoment GetMomentFromFlag(string flagBinary)
        {
            int i = Convert.ToInt32(flagBinary, 2);

            switch (i)
            {
                case 2:
                case 3:
                case 10:
                case 11:
                    return BloodGlucoseMoment.BeforeMeal;
                case 4:
                case 5:
                case 12:
                case 13:
                    return BloodGlucoseMoment.AfterMeal;
                default:
                    return BloodGlucoseMoment.Other;
            }
        }


        void CheckIfDeviceST()
        {
            // The branch depends only on tag id byte 6, which must exist, so TagId needs at least
            // seven bytes.
            if (_nfcHelper.TagId[6] == 2)
            {
                Debug.WriteLine("NFC - MANUFACTURER", "STMicroelectronics");
                IsDeviceST = true;
            }
            else
            {
                IsDeviceST = false;
            }
        }


        int GetIndexForST(int index)
        {
            // Maps a record number to its read address: two address units per record, after an
            // offset of 8. For example, record 1 is at 10 and record 126 is at 260.
            return (index * 2) + 8;
        }


        /// <summary>
        /// Builds the five-byte single-record read frame: two fixed leading bytes, element 1 and
        /// then element 0 of ConvertIntToBytes for the address, then the number of blocks to read.
        /// </summary>
        byte[] GetCommandForST(int startAddressInt, byte noOfBlocksToRead)
        {
            var startAddressByteArray = Conversions.ConvertIntToBytes(startAddressInt);
            return new byte[] { 10, 35, startAddressByteArray[1], startAddressByteArray[0], noOfBlocksToRead };
        }


        bool Checksum(byte[] checkbyte)
        {
            // Works on the reply as integers 0–255. The framed variant sums bytes 2 to 30 and
            // compares the total with byte 31. The single-record variant sums bytes 1 to 7 and
            // compares with byte 8. The reply must be long enough to contain that final byte.
            IEnumerable<int> checkbyteX = BitConverter.ToString(checkbyte).Split('-').Select(x => Convert.ToInt32(x, 16));
            int sum = 0;
            int iStartIndex = 2;
            int iEndIndex = 31;

            if (IsDeviceST)
            {
                iStartIndex = 1;
                iEndIndex = 8;
            }

            for (int i = iStartIndex; i < iEndIndex; i++)

            {
                // In the single-record variant, byte 5 is weighted by 10. For example, bytes 1–7
                // equal to 1, 2, 3, 4, 5, 6, 7 sum to 1+2+3+4+50+6+7 = 73, which must then equal
                // byte 8.
                if (i == 5 && IsDeviceST)
                {
                    sum += checkbyteX.ElementAt(i) * 10;
                }
                else
                {
                    sum += checkbyteX.ElementAt(i);
                }
            }
            // The sum is compared modulo 256, so totals above 255 wrap before the comparison.
            if (checkbyteX.ElementAt(iEndIndex) == (sum % 256))
            {
                return true;
            }

            return false;
        }
    }
}
