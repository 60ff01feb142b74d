/*
 * Byte codes for the A6BT protocol: the packet header, the device code, four command codes and the
 * success reply code.
 */
namespace CYVIVAN.DeviceManager
{
    public class A6BTCommands
    {
        public const byte HEADER = 0x4D;

        public const byte DEVICE_CODE_BPM_SEND = 0xFF;

        public const byte COMMAND_SYNC = 0x00;
        public const byte COMMAND_DISCONNECT = 0x04;
        public const byte COMMAND_READ_USER_AND_VERSION_DATA = 0x05;
        public const byte COMMAND_CLEAR_HISTORY = 0x03;

        public const byte COMMAND_REPLY_SUCCESS = 0x81;
    }
}
