/*
 * Format codes: the high nibble is the kind (1 unsigned, 2 signed, 3 float) and the low nibble the
 * byte width, so 0x12 is a 2-byte unsigned value.
 */
namespace CYVIVAN.DeviceManager
{
    public class BluetoothGattFormat
    {
        public const int FORMAT_UINT8 = 0x11;
        public const int FORMAT_UINT16 = 0x12;
        public const int FORMAT_UINT32 = 0x14;

        public const int FORMAT_SINT8 = 0x21;
        public const int FORMAT_SINT16 = 0x22;
        public const int FORMAT_SINT32 = 0x24;

        public const int FORMAT_SFLOAT = 0x32;// 16bit float
        public const int FORMAT_FLOAT = 0x34;
    }
}
