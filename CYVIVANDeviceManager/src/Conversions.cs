/*
 * Static helpers that turn raw bytes read from devices into integers, floats, text, dates and
 * checksums, and turn values back into bytes to send. Multi-byte integers are read and written
 * least significant byte first, except in ConvertIntToBytes, which puts the high byte first.
 * GetIntValue bounds-checks with GetTypeLen, reads through the UnsignedByte helpers and applies
 * UnsignedToSigned for signed formats. ByteToIeee11073SFloat looks up special codes in the shared
 * reservedValues table before decoding. No other state is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CYVIVAN.DeviceManager
{
    // All of the convertion methods collected here
    public static class Conversions
    {
        /// <summary>
        /// Non-UTC input, including Unspecified kind, is shifted with ToUniversalTime, which treats
        /// Unspecified as local time; either way the result has a zero offset.
        /// </summary>
        public static DateTimeOffset ToUtcDateTimeOffset(this DateTime dateTime)
        {
            if (dateTime.Kind != DateTimeKind.Utc)
            {
                return new DateTimeOffset(dateTime.ToUniversalTime(), TimeSpan.Zero);
            }

            return new DateTimeOffset(dateTime, TimeSpan.Zero);
        }
        public static string ConvertHexToString(string hex)
        {
            StringBuilder sb = new StringBuilder();
            // Stepping to Length - 1 keeps every Substring a full pair, so an odd trailing digit
            // is ignored; each pair becomes one char code from 0 to 255, and a non-hex pair makes
            // Convert.ToInt32 throw.
            for (int i = 0; i < hex.Length - 1; i += 2)
            {
                // grab the hex in pairs
                string hs = hex.Substring(i, 2);
                // convert hex to decimal
                int decval = Convert.ToInt32(hs, 16);
                // convert the decimal to character
                sb.Append((char)decval);
            }
            return sb.ToString();
        }

        // Convert Hex to Binary
        public static string HexToBinary(string hex)
        {
            // Parses the hex as a 32-bit int, writes its base-2 digits and left-pads to at least
            // 8, e.g. "A" gives "00001010"; longer results are kept whole, so "1FF" gives nine
            // ones.
            string str = Convert.ToString(Convert.ToInt32(hex, 16), 2);

            while (str.Length < 8)
                str = "0" + str;
            return str;
        }

        // Convert an int to signed bits.
        public static int IntToSignedBits(int i, int size)
        {
            if (i < 0)
            {
                // if it is negative, convert to two's complement
                // 2 compliment is (2^n) + NUM
                i = (1 << size - 1) + (i & ((1 << size - 1) - 1));
            }
            return i;
        }

        /// <summary>
        /// GetIntValue calls this so that offset plus this length is checked against the buffer
        /// before any byte is read.
        /// </summary>
        public static int GetTypeLen(int formatType)
        {
            // For the defined codes, the length is the right most hex value
            return (formatType & 0xF);
        }

        /// <summary>
        /// Returns null for a null buffer, too few bytes after offset, or a format code not in the
        /// switch; otherwise reads a little-endian integer at offset.
        /// </summary>
        public static int? GetIntValue(byte[] mValue, int formatType, int offset)
        {
            if (mValue is null)
                return null;

            // Check if there is enough space in the data to get an sint8
            if (offset + GetTypeLen(formatType) > mValue.Length)
                return null;

            switch (formatType)
            {
                case BluetoothGattFormat.FORMAT_UINT8:
                    return UnsignedByteToInt(mValue[offset]);
                case BluetoothGattFormat.FORMAT_UINT16:
                    return UnsignedBytesToInt(mValue[offset], mValue[offset + 1]);
                case BluetoothGattFormat.FORMAT_UINT32:
                    return UnsignedBytesToInt(mValue[offset], mValue[offset + 1], mValue[offset + 2], mValue[offset + 3]);
                case BluetoothGattFormat.FORMAT_SINT8:
                    // For signed formats the unsigned reading is reinterpreted, e.g. byte 0xFF
                    // reads as 255 and UnsignedToSigned(255, 8) gives -1.
                    return UnsignedToSigned(UnsignedByteToInt(mValue[offset]), 8);
                case BluetoothGattFormat.FORMAT_SINT16:
                    return UnsignedToSigned(UnsignedBytesToInt(mValue[offset], mValue[offset + 1]), 16);
                case BluetoothGattFormat.FORMAT_SINT32:
                    return UnsignedToSigned(UnsignedBytesToInt(mValue[offset], mValue[offset + 1],
                            mValue[offset + 2], mValue[offset + 3]), 32);

                default:
                    break;
            }

            return null;
        }

        public static int UnsignedByteToInt(byte b)
        {
            // A C# byte is already unsigned, so the result is always 0 to 255.
            return b & 0xFF;
        }
        public static int UnsignedBytesToInt(byte b0, byte b1, byte b2, byte b3)
        {
            // b0 is least significant, e.g. bytes 01 02 03 04 give 0x04030201.
            return (UnsignedByteToInt(b0) + (UnsignedByteToInt(b1) << 8)
                    + (UnsignedByteToInt(b2) << 16) + (UnsignedByteToInt(b3) << 24));
        }
        public static int UnsignedToSigned(int unsigned, int size)
        {
            // When bit size-1 is set the result is minus (2^(size-1) minus the lower bits), e.g.
            // 0xFFFE with size 16: 32768 - 32766 = 2, so -2.
            if ((unsigned & (1 << (size - 1))) != 0)
            {
                unsigned = (-1 * ((1 << (size - 1)) - (unsigned & ((1 << (size - 1)) - 1))));
            }

            return unsigned;
        }

        public static int UnsignedBytesToInt(byte b0, byte b1)
        {
            return (UnsignedByteToInt(b0) + (UnsignedByteToInt(b1) << 8));
        }

        /// <summary>
        /// Decodes an IEEE 11073 16-bit SFLOAT sent low byte first: the low 12 bits are a
        /// two's-complement mantissa and the top 4 bits a two's-complement base-10 exponent, e.g.
        /// bytes 0x72, 0xF0 give mantissa 114 and exponent -1, so 11.4.
        /// </summary>
        public static double ByteToIeee11073SFloat(byte b0, byte b1)
        {
            ushort sfloat = (ushort)(b0 + (256 * b1));

            int mantissa = sfloat & 0x0FFF;

            // Special codes are matched on the raw mantissa before sign conversion, so they return
            // infinity or NaN whatever the exponent.
            if (reservedValues.ContainsKey(mantissa))
            {
                return reservedValues[mantissa];
            }

            if (mantissa >= 0x0800)
            {
                // Mantissas from 0x800 up are negative, e.g. 0xFFF becomes -(0x1000 - 0xFFF) = -1.
                mantissa = -(0x1000 - mantissa);
            }

            int exponent = sfloat >> 12;

            if (exponent >= 0x08)
            {
                exponent = -(0x10 - exponent);
            }

            return mantissa * Math.Pow(10, exponent);
        }


        public static byte Uint8ToByte(int value)
        {
            // Keeps only the low 8 bits, so 256 becomes 0 and -1 becomes 255.
            return (byte)(value & 0xFF);
        }

        public static byte[] Uint16ToBytes(int value)
        {
            // Low byte first, e.g. 0x1234 gives { 0x34, 0x12 }.
            return new byte[] { (byte)((value) & 0xFF), (byte)((value >> 8) & 0xFF) };
        }

        public static byte[] ConvertIntToBytes(int value)
        {
            // High byte first, the reverse of Uint16ToBytes: 0x1234 gives { 0x12, 0x34 }; bits
            // above 16 are dropped by the byte casts.
            return new byte[] { (byte)(value >> 8), (byte)value };
        }

        public static byte[] Uint24ToBytes(int value)
        {
            // Three bytes, least significant first; the int's top byte is discarded.
            return new byte[] { (byte)((value) & 0xFF), (byte)((value >> 8) & 0xFF), (byte)((value >> 16) & 0xFF) };
        }


        /// <summary>
        /// Computes a 16-bit CRC seeded with 0xFFFF, one input byte per loop using a byte swap and
        /// shift/XOR steps instead of a lookup table; an empty array returns 0xFFFF.
        /// </summary>
        public static int CalculateCRC16(byte[] byteData)
        {
            var checkSum = 0xFFFF;

            for (var i = 0; i < byteData.Length; ++i)
            {
                // Swapping the two bytes moves the old high byte down so the next input byte is
                // XORed into it.
                checkSum = ((checkSum >> 8) | (checkSum << 8)) & 0xFFFF;
                checkSum ^= byteData[i] & 0xFF;
                checkSum ^= (checkSum & 0xFF) >> 4;
                // Left shifts on an int can carry bits past 16, so each result is masked back to
                // 16 bits.
                checkSum ^= (checkSum << 12) & 0xFFFF;
                checkSum ^= ((checkSum & 0xFF) << 5) & 0xFFFF;
            }

            // Format to accommodate checksum being negative and other platforms' signed vs. unsigned bytes
            checkSum &= 0xFFFF;

            return checkSum;
        }

        /// <summary>
        /// endIndex is exclusive and equal indices give an empty array. If the range runs past the
        /// end of original, only the available bytes are copied and the rest stay zero, e.g. a
        /// 5-byte array with 3 and 8 gives 2 data bytes then 3 zeros.
        /// </summary>
        public static byte[] Subarray(byte[] original, int startIndex, int endIndex)
        {
            int range = endIndex - startIndex;

            if (range < 0)
                throw new Exception($"{startIndex} > {endIndex}");

            byte[] temp = new byte[range];

            Array.Copy(original, startIndex, temp, 0, Math.Min((original.Length - startIndex), range));

            return temp;
        }

        public static int ConvertDataHighIndex(int dataIndex)
        {
            // Values above 255 split into high and low bytes, e.g. 300 gives high 1 and low 44;
            // 255 or less gives high 0 and the value itself as low.
            if (dataIndex > 255)
            {
                return (dataIndex >> 8);
            }
            return 0;
        }

        public static int ConvertDataLowIndex(int dataIndex)
        {
            if (dataIndex > 255)
            {
                return (dataIndex & 0xFF);
            }
            return dataIndex;
        }

        /// <summary>
        /// Uppercase, two digits per byte, no separators, e.g. { 0x0A, 0xFF } gives "0AFF"; an
        /// empty array gives an empty string.
        /// </summary>
        public static string BytesToHex(byte[] bytes)
        {
            string hex = string.Empty;

            foreach (byte currByte in bytes)
            {
                hex += currByte.ToString("X2");
            }

            return hex;
        }
        public static string BytesToBinary(byte[] bytes)
        {
            // Eight zero-padded digits per byte, most significant bit first, e.g. 5 gives
            // "00000101".
            return string.Concat(bytes.Select(b => Convert.ToString(b, 2).PadLeft(8, '0')));
        }

        /// <summary>
        /// 12 AM maps to 0, 12 PM stays 12, other PM hours gain 12 (3 PM gives 15), and other AM
        /// hours pass through unchanged.
        /// </summary>
        public static int ConvertHourFormatFrom12To24(int hour, bool isAM)
        {
            if (isAM)
            {
                if (hour == 12)
                    return 0;
            }
            else
            {
                if (hour != 12)
                    return hour + 12;
            }

            return hour;
        }

        public static int IntFromTwoBytes(byte leastSignificant, byte mostSignificant)
        {
            // Same result as UnsignedBytesToInt(b0, b1), with the bytes named by significance;
            // always 0 to 65535.
            return (((mostSignificant & 0xFF) << 8) | (leastSignificant & 0xFF));
        }

        /// <summary>
        /// Reads a little-endian year from bytes 0-1, then month, day, hour, minute and second from
        /// bytes 2-6; fewer than 7 bytes returns default(DateTimeOffset), and an invalid field
        /// makes the DateTimeOffset constructor throw.
        /// </summary>
        public static DateTimeOffset TimeByteToDateTimeOffset(byte[] value, bool isLocalTime = false)
        {
            if (value.Length >= 7)
            {
                var year = (value[0] & 0xff) | ((value[1] & 0xff) << 8); // 0xffff

                // With isLocalTime the phone's current offset is used; otherwise an array longer
                // than 7 bytes takes its last byte as a signed count of 15-minute steps (15 * 60 *
                // 10000000 ticks), e.g. 0xF8 is -8, so -2 hours, and a 7-byte array gets offset
                // zero.
                var offset = isLocalTime
                ? TimeSpan.FromTicks(DateTimeOffset.Now.Offset.Ticks)
                : new TimeSpan(value.Length > 7 ? Convert.ToInt64((sbyte)value[value.Length - 1]) * 15 * 60 * 10000000 : 0);

                var resultTime = new DateTimeOffset(year, value[2] & 0xff, value[3] & 0xff, value[4] & 0xff, value[5] & 0xff, value[6] & 0xff, offset);

                return resultTime;
            }

            return default;
        }
        /// <summary>
        /// Writes year, month, day, hour, minute, second, day of week (Monday 1 to Sunday 7) and a zero byte.
        /// Then the offset in 15-minute units follows, as one byte or as a zero byte plus one byte,
        /// giving 10 or 11 bytes.
        /// </summary>
        public static byte[] DateTimeOffsetToTimeBytes(DateTimeOffset dateTimeOffset, bool is10bytes = false)
        {
            var yearBytes = Uint16ToBytes(dateTimeOffset.Year);
            List<byte> ret = new List<byte>()
            {
                yearBytes[0],
                yearBytes[1],
                Uint8ToByte(dateTimeOffset.Month),
                Uint8ToByte(dateTimeOffset.Day),
                Uint8ToByte(dateTimeOffset.Hour),
                Uint8ToByte(dateTimeOffset.Minute),
                Uint8ToByte(dateTimeOffset.Second),
                Uint8ToByte(dateTimeOffset.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)dateTimeOffset.DayOfWeek),
                0x00
            };

            // The offset becomes 15-minute units, e.g. +05:30 gives 22; the byte cast keeps the
            // low 8 bits, so -2 hours (-8) is written as 0xF8, which TimeByteToDateTimeOffset
            // reads back from the last byte as sbyte.
            if (is10bytes)
                ret.Add((byte)(dateTimeOffset.Offset.Ticks / 15 / 60 / 10000000));
            else
                ret.AddRange(new byte[] { 0, (byte)(dateTimeOffset.Offset.Ticks / 15 / 60 / 10000000) });

            return ret.ToArray();
        }

        public static byte[] ToInt32Le(long value)
        {
            var ret = new byte[4];
            // Writes the low 32 bits little-endian into a new 4-byte array; higher bits of value
            // are dropped.
            ToInt32Le(ret, 0, value);
            return ret;
        }

        public static int FromUnsignedInt16Le(byte[] data, int offset) => FromSignedInt16Le(data, offset) & 0xFFFF;

        /// <summary>
        /// The 32-bit read can come back negative, so masking with 0xFFFFFFFF widens it to long and
        /// yields 0 to 4294967295.
        /// </summary>
        public static long FromUnsignedInt32Le(byte[] data, int offset) => FromSignedInt32Le(data, offset) & 0xFFFFFFFF;

        /// <summary>
        /// Keyed by the raw 12-bit SFLOAT mantissa.
        /// </summary>
        private static Dictionary<int, float> reservedValues = new Dictionary<int, float>()
        {
            { 0x07FE, float.PositiveInfinity /* 0x07FE Value is positive infinity */ },
            { 0x07FF, Single.NaN /* Value is NaN */ },
            { 0x0800, Single.NaN /* Value is not at this resolution */ },
            { 0x0801, Single.NaN /* Value is Reserved for future use */ },
            { 0x0802, Single.NegativeInfinity /* Value is negative infinity */ }
        };

        /// <summary>
        /// data must hold at least offset + 4 bytes.
        /// </summary>
        private static void ToInt32Le(byte[] data, int offset, long value)
        {
            data[offset + 3] = (byte)((value >> 0x18) & 0xFF);
            data[offset + 2] = (byte)((value >> 0x10) & 0xFF);
            data[offset + 1] = (byte)((value >> 0x08) & 0xFF);
            data[offset] = (byte)(value & 0xFF);
        }
        private static int FromSignedInt16Le(byte[] data, int offset)
        {
            // Both bytes are unsigned, so the result is always 0 to 65535.
            var ret = data[offset + 1] << 8;
            ret += data[offset] & 0xFF;
            return ret;
        }
        private static int FromSignedInt32Le(byte[] data, int offset)
        {
            // A top byte of 0x80 or more lands in the int's sign bit, so the result can be
            // negative.
            var ret = data[offset + 3] << 0x18;
            ret += (data[offset + 2] & 0xFF) << 0x10;
            ret += (data[offset + 1] & 0xFF) << 0x08;
            ret += data[offset] & 0xFF;
            return ret;
        }
    }
}
