/*
 * Gathers the GATT UUID strings, timeouts and size limits shared by the device managers, grouped
 * as services, characteristics, descriptors, timeouts and device-specific values. UUIDs are held
 * as text, and letter case varies between entries, which matters to any case-sensitive comparison.
 */
using CYVIVAN.DeviceManager.Models;

namespace CYVIVAN.DeviceManager
{
    public class BleConstants
    {
        // Services
        public const string BLE_SERVICE_GLUCOSE = "00001808-0000-1000-8000-00805f9b34fb";
        /// <summary>
        /// Most UUIDs here sit on the Bluetooth base UUID and differ only in the 16-bit number in
        /// the first group, e.g. 0x180A here; the entries ending in 0009af100700 or 785feabcd123
        /// use other 128-bit bases.
        /// </summary>
        public const string BLE_SERVICE_DEVICE_INFO = "0000180a-0000-1000-8000-00805f9b34fb";
        public const string BLE_SERVICE_CURRENT_TIME = "00001805-0000-1000-8000-00805f9b34fb";
        /// <summary>
        /// Same UUID as BLE_SERVICE_SFBP_A6BT apart from letter case (FFF0 against fff0).
        /// </summary>
        public const string BLE_SERVICE_CUSTOM = "0000FFF0-0000-1000-8000-00805f9b34fb";
        public const string BLE_SERVICE_HEART_RATE = "0000180d-0000-1000-8000-00805f9b34fb";
        public const string BLE_SERVICE_MIBAND = "0000fee0-0000-1000-8000-00805f9b34fb";
        public const string BLE_SERVICE_MIBAND_2 = "0000fee1-0000-1000-8000-00805f9b34fb";
        public const string BLE_SERVICE_IMMEDIATE_ALERT = "00001802-0000-1000-8000-00805f9b34fb";
        public const string BLE_SERVICE_ALERT_NOTIFICATION = "00001811-0000-1000-8000-00805f9b34fb";
        /// <summary>
        /// Identical string to BLE_SERVICE_MI_SCALE_2_WEIGHT, so a lookup by UUID cannot tell the
        /// two apart.
        /// </summary>
        public const string BLE_SERVICE_MIBAND_FIRMWARE = "00001530-0000-3512-2118-0009af100700";
        public const string BLE_SERVICE_TAIDOC_CUSTOM = "00001523-1212-efde-1523-785feabcd123";
        public const string BLE_SERVICE_MI_SCALE_2_WEIGHT = "00001530-0000-3512-2118-0009af100700";
        public const string BLE_SERVICE_MI_SCALE_2_BODY_COMPOSITION = "0000181b-0000-1000-8000-00805f9b34fb";
        public const string BLE_MEDISANA_SERVICE = "000078b2-0000-1000-8000-00805f9b34fb";
        /// <summary>
        /// A static field, not a const: it is read at run time, can be reassigned, and cannot serve
        /// as a switch case label or an attribute argument.
        /// </summary>
        public static string BLE_SERVICE_SFBP_A6BT = "0000fff0-0000-1000-8000-00805f9b34fb";

        // Characteristics
        public const string BLE_CHAR_SERIALNUM = "00002A25-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_HARDWARE_REVISION = "00002a27-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_SOFTWARE_REVISION = "00002a28-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_GLUCOSE_MEASUREMENT = "00002a18-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_GLUCOSE_CONTEXT = "00002a34-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_GLUCOSE_RACP = "00002a52-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// Same UUID as BLE_CHAR_A6BT_READ apart from letter case.
        /// </summary>
        public const string BLE_CHAR_CUSTOM_TIME = "0000FFF1-0000-1000-8000-00805f9b34fb";
        /// <summary>
        /// Unlike the entries around it, this one is not built on the Bluetooth base UUID.
        /// </summary>
        public const string BLE_CHAR_CUSTOM_TIME_MC = "01020304-0506-0708-0900-0A0B0C0D0E0F";

        public const string BLE_CHAR_HEART_RATE_MEASUREMENT = "00002a37-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_HEART_RATE_CONTROL_POINT = "00002a39-0000-1000-8000-00805f9b34fb";

        public const string BLE_CHAR_4_ACTIVITY_FETCH = "00000004-0000-3512-2118-0009af100700";
        public const string BLE_CHAR_ACTIVITY_DATA = "00000005-0000-3512-2118-0009af100700";
        public const string BLE_CHAR_USER_SETTINGS = "00000008-0000-3512-2118-0009af100700";
        public const string BLE_CHAR_MIBAND_AUTH = "00000009-0000-3512-2118-0009af100700";
        public const string BLE_CHAR_MIBAND_BATTERY_INFO = "00000006-0000-3512-2118-0009af100700";
        public const string BLE_CHAR_MIBAND_ACTIVITY = "00000007-0000-3512-2118-0009af100700";

        public const string BLE_CHAR_CURRENT_TIME = "00002a2b-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_ALERT_LEVEL = "00002a06-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_NEW_ALERT = "00002a46-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_ALERT_NOTIFICATION_CONTROL_POINT = "00002a44-0000-1000-8000-00805f9b34fb";

        public const string BLE_CHAR_MIBAND_FIRMWARE_CONTROL = "00001531-0000-3512-2118-0009af100700";
        public const string BLE_CHAR_MIBAND_FIRMWARE_DATA = "00001532-0000-3512-2118-0009af100700";
        public const string BLE_CHAR_TAIDOC_CUSTOM = "00001524-1212-efde-1523-785feabcd123";
        public const string BLE_CHAR_SFBP_READ = "0000fff4-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_SFBP_WRITE = "0000fff5-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_MI_SCALE_2_WEIGHT_HISTORY = "00002a2f-0000-3512-2118-0009af100700";
        public const string BLE_CHAR_DATE_TIME = "00002a08-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_A6BT_READ = "0000fff1-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_A6BT_WRITE = "0000fff2-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_MEDISANA_WEIGHT_WRITE = "00008a81-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_MEDISANA_WEIGHT_READ = "00008a21-0000-1000-8000-00805f9b34fb";
        public const string BLE_CHAR_MEDISANA_WEIGHT_READ_FEATURE = "00008a22-0000-1000-8000-00805f9b34fb";
        // Descriptors
        public const string BLE_DESCRIPTOR_DESCRIPTOR = "00002902-0000-1000-8000-00805f9b34fb";

        // Timeouts
        public const int SCAN_TIMEOUT = 5000;
        /// <summary>
        /// Timeouts are in milliseconds, as the 600000 = 10 minutes note shows; the scan and
        /// connection timeouts share the same 5000.
        /// </summary>
        public const int READ_TIMEOUT = 10000;
        public const int PAIRING_TIMEOUT = 20000;
        public const int FW_UPDATE_TIMEOUT = 600000; // 10 minutes
        public const int CONNECTION_TIMEOUT = 5000;

        public const int TEXT_NOTIFICATION_MAX_LENGTH = 18;

        /// <summary>
        /// 20 bytes is the payload one write carries at the default 23-byte ATT MTU, after the
        /// 3-byte header.
        /// </summary>
        public const int MI_BAND_FW_PACKET_LENGTH = 20;
        public const string MI_BAND_REQUIRED_FW_VERSION = "V1.0.1.81";

        // Taidoc BT Commands
        public const int TAIDOC_BASE_YEAR_CONSTANT = 2000;
    }
}
