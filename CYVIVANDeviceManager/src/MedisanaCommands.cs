namespace CYVIVAN.DeviceManager
{
    /// <summary>
    /// With this offset, a scale timestamp of 0 corresponds to Unix time 1262304000.
    /// </summary>
    public class MedisanaCommands
    {
        // Offset from UTC to the Unix Epoch used by PBM38BT in seconds
        public const long SCALE_UNIX_TIMESTAMP_OFFSET = 1262304000;

        public const byte COMMAND_SYNC = 0x02;
    }
}
