using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK.Utilities
{
    /// <summary>
    /// Helpers shared by every layer. The static members deal with dates, platforms and logging;
    /// the instance members build and read page parameters and convert strings.
    /// </summary>
    public class GenericMethods
    {
        private const string _FILE_NAME = "GenericMethods";
        private const char PARAM_SEPARATOR = '>';
        private const string RANDOM_STRING_CHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private static long _lastContentSequence;

        #region Date and time

        /// <summary>
        /// The server's current UTC time as estimated on the device: the device clock corrected by
        /// the seconds saved in UtcToLocalTimeDiff after the last CurrentDateTime call.
        /// </summary>
        public static DateTimeOffset GetUTCDateTime()
        {
            return DateTimeOffset.UtcNow.AddSeconds(Preferences.Get(PreferencesAndSecureStorageConstants.PR_UTC_TO_LOCAL_TIME_DIFF, 0));
        }

        /// <summary>
        /// The date that means "never synced": a last-synced date equal to it asks the server for
        /// every record and makes the local table be cleared before saving.
        /// </summary>
        public static DateTimeOffset GetDefaultDateTime()
        {
            return new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);
        }

        /// <summary>
        /// Converts the date to the device's time zone and formats it with the given culture.
        /// </summary>
        public static string ConvertToLocalDateTimeString(DateTimeOffset dateTime, string format, CultureInfo culture)
        {
            return dateTime.ToLocalTime().ToString(format, culture);
        }

        /// <summary>
        /// Formats the date with the given culture as it is, without changing its time zone.
        /// </summary>
        public static string ApplyFormatInDateTimeString(DateTimeOffset dateTime, string format, CultureInfo culture)
        {
            return dateTime.ToString(format, culture);
        }

        /// <summary>
        /// Formats a clock date/time with the given culture.
        /// </summary>
        public static string ConvertToDateTimeString(DateTime dateTime, string format, CultureInfo culture)
        {
            return dateTime.ToString(format, culture);
        }

        #endregion

        #region Platform, ids and logging

        /// <summary>
        /// Picks the value of the platform the app runs on; any platform other than iOS and UWP
        /// gets the Android value.
        /// </summary>
        public static T GetPlatformSpecificValue<T>(T IosValue, T DroidValue = default(T), T UWPValue = default(T))
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return IosValue;
            }
            return Device.RuntimePlatform == Device.UWP ? UWPValue : DroidValue;
        }

        /// <summary>
        /// A new id for a record created on the device. Local ids are negative so they never meet a
        /// server id; each call gives a smaller one, with the content type in the last two digits.
        /// </summary>
        public static long GetNewContentId(Enums.ContentType contentType)
        {
            long sequence, last;
            do
            {
                last = Interlocked.Read(ref _lastContentSequence);
                sequence = Math.Max(last + 1, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            }
            while (Interlocked.CompareExchange(ref _lastContentSequence, sequence, last) != last);
            return -(sequence * 100 + (int)contentType % 100);
        }

        /// <summary>
        /// Writes a diagnostic line to the debug output.
        /// </summary>
        public static void LogData(string data)
        {
            Debug.WriteLine($"{_FILE_NAME} {DateTimeOffset.UtcNow:o} {data}");
        }

        #endregion

        #region Strings

        /// <summary>
        /// Fills the {0}, {1}... placeholders of the format with the values.
        /// </summary>
        public static string MergeStringValues(string format, string[] values)
        {
            return string.Format(CultureInfo.InvariantCulture, format ?? string.Empty, values?.Cast<object>().ToArray() ?? new object[0]);
        }

        /// <summary>
        /// A random string of letters and digits from a cryptographic generator.
        /// </summary>
        public string RandomString(int length)
        {
            var bytes = new byte[length];
            using (var generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(bytes);
            }
            return new string(bytes.Select(b => RANDOM_STRING_CHARACTERS[b % RANDOM_STRING_CHARACTERS.Length]).ToArray());
        }

        /// <summary>
        /// Splits the text at the separator and reads each part as an en-US number; empty text
        /// gives an empty list.
        /// </summary>
        public List<double> StringToDoubleList(string value, char separator)
        {
            return string.IsNullOrWhiteSpace(value)
                ? new List<double>()
                : value.Split(separator).Select(part => Convert.ToDouble(part.Trim(), new CultureInfo("en-US"))).ToList();
        }

        /// <summary>
        /// Turns HTML into plain text: line and block ends become new lines, other tags are removed.
        /// </summary>
        public string HtmlToPlainTextConverter(string html)
        {
            if (string.IsNullOrWhiteSpace(html))
            {
                return string.Empty;
            }
            var text = Regex.Replace(html, @"<\s*br\s*/?\s*>|<\s*/\s*(p|div|li|h[1-6])\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return Regex.Replace(text, @"[ \t]*\n[ \t]*", "\n").Trim();
        }

        #endregion

        #region Page parameters

        /// <summary>
        /// Builds the parameter part of a page target: each value preceded by '>', e.g.
        /// ("12", "Title") gives ">12>Title". No values give an empty string.
        /// </summary>
        public Task<string> GenerateParamAsync(params string[] values)
        {
            var param = new StringBuilder();
            if (values != null)
            {
                foreach (var value in values)
                {
                    param.Append(PARAM_SEPARATOR).Append(value);
                }
            }
            return Task.FromResult(param.ToString());
        }

        /// <summary>
        /// The constructor arguments of a split page target: every part after the page name.
        /// </summary>
        public object[] GetParamList(string[] targetParts)
        {
            return targetParts.Skip(1).Cast<object>().ToArray();
        }

        /// <summary>
        /// Pairs names with the values at the same position; a later repeated name wins.
        /// </summary>
        public Dictionary<string, string> ArrayToDictonary(string[] keys, string[] values)
        {
            var dictionary = new Dictionary<string, string>();
            for (int i = 0; i < keys.Length; i++)
            {
                dictionary[keys[i]] = values[i];
            }
            return dictionary;
        }

        /// <summary>
        /// The reverse of ArrayToDictonary: index 0 holds the names, index 1 the values, in the
        /// same order.
        /// </summary>
        public List<string[]> GetArrayToDictonary(Dictionary<string, string> dictionary)
        {
            return new List<string[]> { dictionary.Keys.ToArray(), dictionary.Values.ToArray() };
        }

        #endregion
    }
}
