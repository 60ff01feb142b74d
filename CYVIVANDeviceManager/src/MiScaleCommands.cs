/*
 * Byte commands for a scale's weight history and user identifier; each acknowledgement differs
 * from its command only in the first byte, and BYTE_READING_END matches BYTE_WEIGHT_HISTORY_ACK.
 */
namespace CYVIVAN.DeviceManager
{
    public class MiScaleCommands
    {
        public static readonly byte[] BYTE_GET_WEIGHT_HISTORY = { 0x02 };
        public const byte BYTE_READING_END = 0x03;
        public static readonly byte[] BYTE_WEIGHT_HISTORY_ACK = { 0x03 };
        public static readonly byte[] BYTE_SET_USER_IDENTIFIER = { 0x01, 0xFF, 0xFF, 0x74, 0xBA };
        public static readonly byte[] BYTE_SET_USER_IDENTIFIER_ACK = { 0x04, 0xFF, 0xFF, 0x74, 0xBA };

    }
}
