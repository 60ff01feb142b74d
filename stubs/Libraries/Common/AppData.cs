// Shared by the replacements in this project (not a replacement itself): the app-data folder that
// stands for the app's private storage on the phone, and a small key/value file kept in it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Stubs.Common
{
    /// <summary>The app-data folder: env var TALMEDOR_APPDATA, else LocalApplicationData/TalmeDorUK.</summary>
    public static class AppData
    {
        public const string FolderVariable = "TALMEDOR_APPDATA";

        public static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable(FolderVariable);
                if (string.IsNullOrWhiteSpace(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "TalmeDorUK");
                }
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string PathOf(string fileName) => Path.Combine(Folder, fileName);
    }

    /// <summary>Key/value pairs persisted in one file of the app-data folder, one escaped pair a line.</summary>
    internal sealed class KeyValueFile
    {
        private readonly string _fileName;
        private readonly object _lock = new object();
        private Dictionary<string, string> _cache;
        private string _cachePath;

        public KeyValueFile(string fileName) { _fileName = fileName; }

        public bool TryGet(string key, out string value)
        {
            lock (_lock) { return Load().TryGetValue(key, out value); }
        }

        public void Set(string key, string value) => Update(d => d[key] = value);
        public void Remove(string key) => Update(d => d.Remove(key));
        public void Clear() => Update(d => d.Clear());

        private void Update(Action<Dictionary<string, string>> change)
        {
            lock (_lock)
            {
                var data = Load();
                change(data);
                var text = new StringBuilder();
                foreach (var pair in data)
                {
                    text.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
                }
                var path = AppData.PathOf(_fileName);
                File.WriteAllText(path + ".tmp", text.ToString(), Encoding.UTF8);
                if (File.Exists(path)) File.Delete(path);
                File.Move(path + ".tmp", path);
            }
        }

        /// <summary>Reads the file once per app-data folder and keeps it in memory; changes are written through.</summary>
        private Dictionary<string, string> Load()
        {
            var path = AppData.PathOf(_fileName);
            if (_cache != null && _cachePath == path) return _cache;
            var data = new Dictionary<string, string>();
            _cache = data;
            _cachePath = path;
            if (!File.Exists(path)) return data;
            foreach (var line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
            {
                var tab = line.IndexOf('\t');
                if (tab > 0) data[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
            }
            return data;
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        private static string Unescape(string s)
        {
            var result = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    result.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else result.Append(s[i]);
            }
            return result.ToString();
        }
    }
}
