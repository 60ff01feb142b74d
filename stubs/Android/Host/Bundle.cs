// Stand-in of Mono.Android's Android.OS.Bundle: a map of keys to values.
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool IsEmpty => _values.Count == 0;

        public string GetString(string key) => GetString(key, null);
        /// <summary>
        /// A value of another type gives defaultValue, without the warning Android logs.
        /// </summary>
        public string GetString(string key, string defaultValue) => _values.TryGetValue(key, out var value) && value is string text ? text : defaultValue;
        public int GetInt(string key, int defaultValue) => _values.TryGetValue(key, out var value) && value is int number ? number : defaultValue;

        public void PutString(string key, string value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
    }
}
