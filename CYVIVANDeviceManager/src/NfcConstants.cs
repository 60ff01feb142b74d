/*
 * Values for NFC glucose readings: a maximum index of 730, two record labels, two unit labels, and
 * send-mode codes held as strings.
 */
namespace CYVIVAN.DeviceManager
{
    public class NfcConstants
    {
        public const int MENARINI_MAX_INDEX = 730;
        public const string CTL = "Ctl";
        public const string GLU = "Glu";
        public const string MMOL_L = "mmol/L";
        public const string MG_DL = "mg/dL";
        public const string SEND_MODE_SMS = "0";
        public const string SEND_MODE_WEB = "1";
    }
}
