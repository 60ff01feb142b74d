// Replacement of Xamarin.Essentials.Preferences (its netstandard build throws on every call):
// the values are persisted in the file "preferences.txt" of the app-data folder (Stubs.Common.AppData).
using System;
using System.Globalization;
using Stubs.Common;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only the overloads without sharedName exist here; Xamarin.Essentials also offers each Get,
    /// Set, ContainsKey, Remove and Clear with a sharedName argument.
    /// </summary>
    public static class Preferences
    {
        private static readonly KeyValueFile _store = new KeyValueFile("preferences.txt");

        public static bool ContainsKey(string key) => _store.TryGet(key, out _);
        public static void Remove(string key) => _store.Remove(key);
        public static void Clear() => _store.Clear();

        public static string Get(string key, string defaultValue) => _store.TryGet(key, out var value) ? value : defaultValue;
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));
        public static long Get(string key, long defaultValue) => Read(key, defaultValue, s => long.Parse(s, CultureInfo.InvariantCulture));
        public static double Get(string key, double defaultValue) => Read(key, defaultValue, s => double.Parse(s, CultureInfo.InvariantCulture));
        public static float Get(string key, float defaultValue) => Read(key, defaultValue, s => float.Parse(s, CultureInfo.InvariantCulture));
        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue, s => DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture)));

        /// <summary>As on the phone, setting null removes the key.</summary>
        public static void Set(string key, string value) { if (value == null) _store.Remove(key); else _store.Set(key, value); }
        public static void Set(string key, bool value) => _store.Set(key, value.ToString());
        public static void Set(string key, int value) => _store.Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, long value) => _store.Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, double value) => _store.Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void Set(string key, float value) => _store.Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void Set(string key, DateTime value) => _store.Set(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));

        /// <summary>A stored value of another type than asked for gives the default, as on the phone.</summary>
        private static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            if (!_store.TryGet(key, out var value)) return defaultValue;
            try { return parse(value); }
            catch (FormatException) { return defaultValue; }
            catch (OverflowException) { return defaultValue; }
        }
    }
}
