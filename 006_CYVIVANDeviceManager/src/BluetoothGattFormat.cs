namespace CYVIVAN.DeviceManager
{
    public class BluetoothGattFormat
    {
        public static int FORMAT_UINT8 = 0x11;
        public static int FORMAT_UINT16 = 0x12;
        public static int FORMAT_UINT32 = 0x14;

        public static int FORMAT_SINT8 = 0x21;
        public static int FORMAT_SINT16 = 0x22;
        public static int FORMAT_SINT32 = 0x24;

        public static int FORMAT_SFLOAT = 0x32;// 16bit float
        public static int FORMAT_FLOAT = 0x34;
    }
}
