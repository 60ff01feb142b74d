/*
 * Writes log lines to debug output.
 */
using System.Diagnostics;

namespace CYVIVAN.DeviceManager.Utilities
{
    public class LogHelper
    {
        static public void Log(string functionName, string logMessage)
        {
            // This line runs on every call; Config.IsLoggingEnabled only adds a second, multi-line
            // copy.
            Debug.WriteLine("============================" + "Log: " + functionName + "|||||" + logMessage + "============================");
            if (Config.IsLoggingEnabled)
            {
                // Stays empty, so the detailed block shows a blank time slot.
                var currentDateTime = string.Empty;
                Debug.WriteLine("============================" + "\n" + "Log:" + "\n" + "\t" + currentDateTime + "\n" + "\t" + functionName + "\n" + "\t" + logMessage + "\n" + "============================");
            }
        }
    }
}
