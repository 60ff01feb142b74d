/*
 * Parses glucose notification payloads from Plugin.BLE characteristics into DeviceObservationModel
 * records, and builds little-endian command buffers. Both static extractors share one caller-owned
 * list keyed by sequence number. Whichever packet for a sequence number arrives first creates the
 * record, and the other fills in its fields, so a measurement packet and its context packet may
 * arrive in either order. Both read fields at a running byte offset that moves forward according
 * to flag bits, and both log and swallow any exception. GetOpCode sizes a buffer and then fills it
 * field by field through GetValueForCharateristic.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace CYVIVAN.DeviceManager
{
    public class BleDataExtract
    {
        /// <summary>
        /// Extracts the glucose meal.
        /// </summary>
        /// <param name="characteristic">Characteristic.</param>
        /// <param name="glucoseRecordList">Glucose record list.</param>
        public static void ExtractGlucoseMeal(ICharacteristic characteristic, List<DeviceObservationModel> glucoseRecordList)
        {
            // Any failure, such as an index past the end of a short payload, is caught below and
            // only logged. A record created before the failure stays in the list.
            try
            {
                int fieldIndex = 0;

                /* Flags */
                int flags = (int)Conversions.GetIntValue(characteristic.Value, BluetoothGattFormat.FORMAT_UINT8, fieldIndex);
                ++fieldIndex;

                // Fields are read in this order: sequence number, then one byte skipped when bit
                // 0x80 is set, then three bytes skipped when bit 0x01 is set, then the context
                // byte, present only when bit 0x02 is set. Example: flags 0x83 move the offset 1 →
                // 3 → 4 → 7, so the context byte is read at offset 7.
                bool timeOffsetPresent = (flags & 0x01) > 0;
                bool contextInfoPresent = (flags & 0x02) > 0;
                bool typeAndLocationPresent = (flags & 0x80) > 0;

                /* Sequence no */
                int sequenceNo = (int)Conversions.GetIntValue(characteristic.Value, BluetoothGattFormat.FORMAT_UINT16, fieldIndex);
                fieldIndex += 2;

                // The lookup by sequence number lets this packet merge into a record that
                // ExtractGlucoseData may already have created. Otherwise a new record is added
                // here, and that method later fills in its value and time. Find returns the first
                // match only.
                var glucoseRecord = glucoseRecordList.Find(x => x.SequenceNumber == sequenceNo);
                if (glucoseRecord == null)
                {
                    glucoseRecord = new DeviceObservationModel()
                    {
                        SequenceNumber = sequenceNo,
                        ObservationType = ObservationType.Glucose
                    };
                    glucoseRecordList.Add(glucoseRecord);
                }

                if (typeAndLocationPresent)
                {
                    ++fieldIndex;   // Skipping Type & Location
                }

                if (timeOffsetPresent)
                {
                    fieldIndex += 3;
                }

                // Context information
                int carbID = contextInfoPresent ? (int)Conversions.GetIntValue(characteristic.Value, BluetoothGattFormat.FORMAT_UINT8, fieldIndex) : -1;

                // carbID is -1 when bit 0x02 is clear. Values 0 and 1 both map to BeforeMeal,
                // while 4, -1 and anything above 6 fall to Other. Example: context byte 3 gives
                // Fasting. ExtractGlucoseData also sets BloodGlucoseMoment on the same record, so
                // the value that remains comes from whichever packet was parsed last.
                switch (carbID)
                {
                    case 0:
                    case 1:
                        glucoseRecord.BloodGlucoseMoment = BloodGlucoseMoment.BeforeMeal;
                        break;
                    case 2:
                        glucoseRecord.BloodGlucoseMoment = BloodGlucoseMoment.AfterMeal;
                        break;
                    case 3:
                        glucoseRecord.BloodGlucoseMoment = BloodGlucoseMoment.Fasting;
                        break;
                    case 5:
                        glucoseRecord.BloodGlucoseMoment = BloodGlucoseMoment.Bedtime;
                        break;
                    case 6:
                        glucoseRecord.BloodGlucoseMoment = BloodGlucoseMoment.Ketone;
                        break;
                    default:
                        glucoseRecord.BloodGlucoseMoment = BloodGlucoseMoment.Other;
                        break;
                }

                System.Diagnostics.Debug.WriteLine($"============================Glucose meal value: {glucoseRecord.BloodGlucoseMoment.ToString()}============================");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"============================Failed Glucose meal value: {ex.Message}============================");
            }
        }

        /// <summary>
        /// Extracts the glucose data.
        /// </summary>
        /// <param name="characteristic">Characteristic.</param>
        /// <param name="glucoseRecordList">Glucose record list.</param>
        public static void ExtractGlucoseData(ICharacteristic characteristic, List<DeviceObservationModel> glucoseRecordList)
        {
            // As in ExtractGlucoseMeal, any exception is only logged. A record added before the
            // failure stays in the list, possibly without a time or value.
            try
            {
                int fieldIndex = 0;
                /* Flags */
                int flags = (int)Conversions.GetIntValue(characteristic.Value, BluetoothGattFormat.FORMAT_UINT8, fieldIndex);
                // Stays 0 when the concentration field is absent, so such a packet ends up classed
                // as Observation.
                int carbID = 0;

                ++fieldIndex;
                // Flags
                bool timeOffsetPresent = (flags & 0x01) > 0;
                // Bit 0x01 adds a two-byte signed minute offset after the base time. Bit 0x02 adds
                // a two-byte SFLOAT value plus a type/location byte. Bit 0x08 adds two more bytes.
                bool isConcentrationPresent = (flags & 0x02) > 0;
                bool sensorStatusPresent = (flags & 0x08) > 0;
                bool contextInfoFollowing = (flags & 0x10) > 0;

                /* Sequence no */
                int sequenceNo = (int)Conversions.GetIntValue(characteristic.Value, BluetoothGattFormat.FORMAT_UINT16, fieldIndex);
                fieldIndex += 2;

                // Merges with a record that ExtractGlucoseMeal may have created for the same
                // sequence number. A record created here gets its ObservationType only at the end
                // of the method.
                var glucoseRecord = glucoseRecordList.Find(x => x.SequenceNumber == sequenceNo);
                if (glucoseRecord == null)
                {
                    glucoseRecord = new DeviceObservationModel()
                    {
                        SequenceNumber = sequenceNo
                    };
                    glucoseRecordList.Add(glucoseRecord);
                }

                /* Base offset */
                int year = (int)Conversions.GetIntValue(characteristic.Value, BluetoothGattFormat.FORMAT_UINT16, fieldIndex);
                // The base time takes seven bytes: a 16-bit year at fieldIndex (offset 3 in the
                // packet), then month, day, hour, minute and second as one byte each. That covers
                // offsets 3 to 9 and leaves fieldIndex at 10.
                int month = (int)Conversions.GetIntValue(characteristic.Value, BluetoothGattFormat.FORMAT_UINT8, fieldIndex + 2);
                int day = (int)Conversions.GetIntValue(characteristic.Value, BluetoothGattFormat.FORMAT_UINT8, fieldIndex + 3);
                int hours = (int)Conversions.GetIntValue(characteristic.Value, BluetoothGattFormat.FORMAT_UINT8, fieldIndex + 4);
                int minutes = (int)Conversions.GetIntValue(characteristic.Value, BluetoothGattFormat.FORMAT_UINT8, fieldIndex + 5);
                int seconds = (int)Conversions.GetIntValue(characteristic.Value, BluetoothGattFormat.FORMAT_UINT8, fieldIndex + 6);
                fieldIndex += 7;

                // The DateTime constructor throws on out-of-range parts such as month 0. The catch
                // then leaves the record in the list without a time or value.
                DateTime dateCalendar = new DateTime(year, month, day, hours, minutes, seconds);

                // Time Offset.
                if (timeOffsetPresent)
                {
                    // BitConverter reads in the platform's byte order. On little-endian hardware,
                    // bytes 0x1E,0x00 give +30 minutes and 0xE2,0xFF give -30. The offset is
                    // applied to the base time before any conversion.
                    short val = BitConverter.ToInt16(characteristic.Value, fieldIndex);
                    dateCalendar = dateCalendar.AddMinutes(val);
                    fieldIndex += 2;
                }
                // Converted through the ToUtcDateTimeOffset extension and then normalised to a
                // zero offset.
                glucoseRecord.ObservationDateTime = dateCalendar.ToUtcDateTimeOffset().ToUniversalTime();

                /* GlucoseConcentration */
                if (isConcentrationPresent)
                {
                    byte[] fieldValueBytes = characteristic.Value;
                    // The SFLOAT decoded by Conversions.ByteToIeee11073SFloat is divided by
                    // 0.00018 and rounded to one decimal place. Example: a decoded 0.0054 gives
                    // 30.0.
                    glucoseRecord.ObservationValue = Math.Round((Conversions.ByteToIeee11073SFloat(fieldValueBytes[fieldIndex], fieldValueBytes[fieldIndex + 1]) / 0.00018), 1);

                    // Glucose Type & Sample Location.
                    int field = (int)Conversions.GetIntValue(characteristic.Value, BluetoothGattFormat.FORMAT_UINT8, fieldIndex + 2);
                    // The type is taken from the low nibble of the type and sample-location byte.
                    // 10 marks a control-solution reading, and anything else is stored as
                    // Observation.
                    carbID = field & 0x0F;

                    // Three bytes consumed: two for the SFLOAT and one for type and location.
                    fieldIndex += 3;
                }

                // SensorStatus
                if (sensorStatusPresent)
                {
                    fieldIndex += 2;
                }

                // Overwrites any moment that ExtractGlucoseMeal set, if that packet was parsed
                // first.
                if (carbID == 10)
                {
                    glucoseRecord.BloodGlucoseMoment = BloodGlucoseMoment.Control;
                }
                else
                {
                    glucoseRecord.BloodGlucoseMoment = BloodGlucoseMoment.Observation;
                }

                glucoseRecord.ObservationType = ObservationType.Glucose;
                System.Diagnostics.Debug.WriteLine($"============================Glucose value: { glucoseRecord?.ObservationValue }============================");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"============================Failed Glucose value: {ex.Message}============================");
            }
        }

        /// <summary>
        /// Gets the op code.
        /// </summary>
        /// <returns>The op code.</returns>
        /// <param name="characteristic">Characteristic.</param>
        /// <param name="opCode">Op code.</param>
        /// <param name="operatr">Operatr.</param>
        /// <param name="parameters">Parameters.</param>
        public byte[] GetOpCode(ICharacteristic characteristic, int opCode, int operatr, params int[] parameters)
        {
            // A null characteristic returns null rather than a buffer.
            if (characteristic == null)
                return null;

            var b = characteristic.Value;

            // Layout: op code byte, operator byte, then, only when parameters are given, a
            // constant byte 1 followed by each parameter as a little-endian UINT16. Example: two
            // parameters give 2 + 1 + 4 = 7 bytes, and no parameters give 2.
            var dataSize = 2 + (parameters.Length == 0 ? 0 : 1) + (parameters.Length * 2);

            b = new byte[dataSize];

            int valueOffset = 0;

            b = GetValueForCharateristic(b, opCode, BluetoothGattFormat.FORMAT_UINT8, valueOffset);
            ++valueOffset;

            b = GetValueForCharateristic(b, operatr, BluetoothGattFormat.FORMAT_UINT8, valueOffset);
            ++valueOffset;

            if (parameters.Length != 0)
            {
                // Written only when at least one parameter follows, which puts the first parameter
                // at offset 3.
                b = GetValueForCharateristic(b, 1, BluetoothGattFormat.FORMAT_UINT8, valueOffset);
                ++valueOffset;
            }

            foreach (var value in parameters)
            {
                // Only the low 16 bits of each parameter are kept. Example: 0x1234 at offset 3
                // writes 0x34 and then 0x12.
                b = GetValueForCharateristic(b, value, BluetoothGattFormat.FORMAT_UINT16, valueOffset);
                valueOffset += 2;
            }

            return b;
        }

        /// <summary>
        /// Gets the value for charateristic.
        /// </summary>
        /// <returns>The value for charateristic.</returns>
        /// <param name="mValue">M value.</param>
        /// <param name="value">Value.</param>
        /// <param name="formatType">Format type.</param>
        /// <param name="offset">Offset.</param>
        private byte[] GetValueForCharateristic(byte[] mValue, int value, int formatType, int offset)
        {
            // size is the index one past the last byte this write needs, using the length that
            // Conversions.GetTypeLen gives for the format.
            int size = offset + Conversions.GetTypeLen(formatType);

            // A null buffer is replaced by one exactly large enough for this single write.
            if (mValue == null)
                mValue = new byte[size];

            // If the value would not fit, the buffer is returned unchanged and nothing is written.
            // GetOpCode sizes its buffer so that every one of its writes fits.
            if (size > mValue.Length)
                return mValue;

            switch (formatType)
            {

                case BluetoothGattFormat.FORMAT_SINT8:
                    {
                        // Signed formats first pass the value through Conversions.IntToSignedBits
                        // for their width. Every format is then written little-endian, low byte
                        // first.
                        value = Conversions.IntToSignedBits(value, 8);
                        mValue[offset] = (byte)(value & 0xFF);
                        break;
                    }

                case BluetoothGattFormat.FORMAT_UINT8:
                    {
                        mValue[offset] = (byte)(value & 0xFF);
                        break;
                    }

                case BluetoothGattFormat.FORMAT_SINT16:
                    {
                        value = Conversions.IntToSignedBits(value, 16);
                        mValue[offset++] = (byte)(value & 0xFF);
                        mValue[offset] = (byte)((value >> 8) & 0xFF);
                        break;
                    }

                case BluetoothGattFormat.FORMAT_UINT16:
                    {
                        mValue[offset++] = (byte)(value & 0xFF);
                        mValue[offset] = (byte)((value >> 8) & 0xFF);
                        break;
                    }

                case BluetoothGattFormat.FORMAT_SINT32:
                    {
                        value = Conversions.IntToSignedBits(value, 32);
                        mValue[offset++] = (byte)(value & 0xFF);
                        mValue[offset++] = (byte)((value >> 8) & 0xFF);
                        mValue[offset++] = (byte)((value >> 16) & 0xFF);
                        mValue[offset] = (byte)((value >> 24) & 0xFF);
                        break;
                    }

                case BluetoothGattFormat.FORMAT_UINT32:
                    {
                        mValue[offset++] = (byte)(value & 0xFF);
                        mValue[offset++] = (byte)((value >> 8) & 0xFF);
                        mValue[offset++] = (byte)((value >> 16) & 0xFF);
                        mValue[offset] = (byte)((value >> 24) & 0xFF);
                        break;
                    }

                // Formats not listed leave the buffer unchanged.
                default:
                    return mValue;
            }

            return mValue;
        }
    }
}
