/*
 * Converts between DateTimeOffset and whole seconds since the Unix epoch in UTC.
 */
using System;

namespace CYVIVAN.DeviceManager
{
    /// <summary>
    /// Converts between date times and Unix time in seconds
    /// </summary>
    public static class DateTimeOffsetExtensions
    {
        /// <summary>
        /// The cast drops fractional seconds, rounding toward zero.
        /// </summary>
        public static long ToUnixTimeSeconds(this DateTimeOffset d) => (long)(d - new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero)).TotalSeconds;

        public static DateTimeOffset FromUnixTimeSeconds(long unixTime)
        {
            var dtOffset = new DateTimeOffset(1970, 1, 1, 0, 0, 0, 0, TimeSpan.Zero);

            // The result is converted to the system's local offset, not left at UTC.
            dtOffset = dtOffset.AddSeconds(Convert.ToDouble(unixTime)).ToLocalTime();

            return dtOffset;
        }
    }
}
