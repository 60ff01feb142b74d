/*
 * Holds one process-wide logging switch, off until a caller sets it true.
 */
namespace CYVIVAN.DeviceManager
{
    public static class Config
    {
        public static bool IsLoggingEnabled { get; set; } = false;
    }
}
