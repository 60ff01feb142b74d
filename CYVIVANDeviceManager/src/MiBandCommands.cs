namespace CYVIVAN.DeviceManager
{
    public class MiBandCommands
    {
        public static readonly byte[] BYTE_NEW_HEART_RATE_SCAN = { 0x15, 0x2, 0x1 };
        public static readonly byte[] BYTE_LAST_HEART_RATE_SCAN = { 0x15, 0x1, 0x1 };
        public static readonly byte[] BYTE_SLEEP_HEART_RATE_SCAN = { 0x15, 0x0, 0x1 };

        public static readonly byte[] BYTE_SECRET_KEY = { 0x1, 0x8, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public static readonly byte[] BYTE_AUTH_KEY_REQ_COMMAND = { 0x2, 0x8 };
        public static readonly byte[] BYTE_SEND_ENCRYPTED_KEY_COMMAND = { 0x3, 0x8 };

        public static readonly byte BYTE_SET_USERINFO_COMMAND = 0x4F;
        public const byte BYTE_HR_INTERVAL = 20;
        public const byte BYTE_STATUS_SUCCESS = 0x01;
        public const byte BYTE_STATUS_RESPONSE = 0x10;

        /// <summary>
        /// This has the same value, 0x01, as BYTE_ACTIVITY_DATA_ACTIVTY_COMMAND. A comparison
        /// against one also matches the other.
        /// </summary>
        public static readonly byte BYTE_ACTIVITY_DATA_START_DATE_COMMAND = 0x01; // Command to start date of data to receive for fetching activity
        public static readonly byte BYTE_ACTIVITY_DATA_ACTIVTY_COMMAND = 0x01; // Activity Command for fetching activity
        public static readonly byte BYTE_ACTIVITY_DATA_HR_ACTIVTY_COMMAND = 0x02; // HeartRate Activity Command for fetching Hr data

        /// <summary>
        /// Each response starts with BYTE_STATUS_RESPONSE (0x10). The finish responses differ only
        /// in their last byte, so a match must compare all three bytes.
        /// </summary>
        public static readonly byte[] BYTE_RESPONSE_ACTIVITY_DATA_START_DATE_SUCCESS = { 0x10, 0x01, 0x01 }; // Response after setting start date data (success)
        public static readonly byte[] BYTE_RESPONSE_ACTIVITY_FINISH_SUCCESS = { 0x10, 0x02, 0x01 }; // Response after receive activity data fetching complete
        public static readonly byte[] BYTE_RESPONSE_HR_FINISH_SUCCESS = { 0x10, 0x02, 0x04 };      // Response after receive HeartRate data fetching complete

        public static readonly byte BYTE_FETCH_DATA_COMMAND = 0x2;                   // Command to start fetching activity data from mi band
        /// <summary>
        /// Same bytes as BYTE_SLEEP_HEART_RATE_SCAN. Within this pair, the third byte is 0x01 to
        /// enable and 0x00 to disable.
        /// </summary>
        public static readonly byte[] BYTE_ENABLE_HR_CONTINUOUS_MEASUREMENT = { 0x15, 0x00, 0x01 };
        public static readonly byte[] BYTE_DISABLE_HR_CONTINUOUS_MEASUREMENT = { 0x15, 0x00, 0x00 };

        public static readonly byte BYTE_SEND_FIRMWARE_INFO = 0x7;
        public const byte BYTE_FIRMWARE_INIT = 0x1;
        public const byte BYTE_FIRMWARE_START_DATA = 0x3;
        public const byte BYTE_FIRMWARE_UPDATE_SYNC = 0x0;
        public const byte BYTE_FIRMWARE_CHECKSUM = 0x4;
        public const byte BYTE_FIRMWARE_REBOOT = 0x5;
    }
}
