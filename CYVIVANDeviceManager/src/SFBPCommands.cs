/*
 * Holds four text commands for the SFBP device and three 16-character hex strings whose names mark
 * reading start, reading end and an empty reading.
 */
namespace CYVIVAN.DeviceManager
{
    public class SFBPCommands
    {
        public const string BYTE_COMMAND_BT09 = "BT:9";
        public const string BYTE_COMMAND_BT00 = "BT:0";
        public const string BYTE_COMMAND_BT01 = "BT:1";
        public const string BYTE_COMMAND_BT02 = "BT:2";
        public const string BYTE_READING_START = "FA5AF1F2FA5AF3F4";
        public const string BYTE_READING_END = "F5A5F5F6F5A5F7F8";
        public const string BYTE_READING_EMPTY = "FFFFFFFFFFFFFFFF";
    }
}
