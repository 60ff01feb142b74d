/*
 * Hex format strings: 10 prints as "A" with X and "0A" with X2.
 */
namespace CYVIVAN.DeviceManager
{
    public class Constants
    {
        public const string HEX_FORMAT = "X";
        public const string HEX_FORMAT_2_PAD = "X2";
    }
}
