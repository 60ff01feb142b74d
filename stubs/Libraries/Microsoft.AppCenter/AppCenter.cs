// Replacement of Microsoft.AppCenter, .Analytics and .Crashes (not served): a telemetry stand-in that
// sends nothing and keeps what it is told, in memory (Log) and in "appcenter.log" of the app-data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Stubs.Common;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly List<string> _log = new List<string>();

        /// <summary>Every line recorded so far.</summary>
        public static IReadOnlyList<string> Log { get { lock (_log) return _log.ToList(); } }

        public static void Start(string appSecret, params Type[] services)
        {
            Record("Start " + string.Join(",", services.Select(s => s.Name)));
        }

        internal static void Record(string line)
        {
            line = DateTime.UtcNow.ToString("o") + " " + line;
            lock (_log)
            {
                _log.Add(line);
                try { File.AppendAllText(AppData.PathOf("appcenter.log"), line + Environment.NewLine); }
                catch (IOException) { }
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var details = properties == null ? string.Empty : string.Join("; ", properties.Select(p => p.Key + "=" + p.Value));
            AppCenter.Record("Error " + exception?.GetType().Name + ": " + exception?.Message + " | " + details);
        }
    }
}
