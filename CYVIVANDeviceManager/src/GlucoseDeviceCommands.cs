namespace CYVIVAN.DeviceManager
{
    public class GlucoseDeviceCommands
    {
        /// <summary>
        /// Empty constructor. The command bytes are static and need no instance.
        /// </summary>
        public GlucoseDeviceCommands()
        {
        }

        // Report all data stored in the device
        public static readonly byte[] BYTE_COMMAND_GET_STORED_RECORDS = { 0x1, 0x3, 0x1, 0x0, 0x0 };
    }
}
