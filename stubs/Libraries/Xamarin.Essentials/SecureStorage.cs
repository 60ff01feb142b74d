// Replacement of Xamarin.Essentials.SecureStorage (its netstandard build throws on every call):
// the values are encrypted with the per-install key (ZenlaFenSecurity.DataCryptography) and
// persisted in the file "securestorage.txt" of the app-data folder.
using System.Threading.Tasks;
using Stubs.Common;
using ZenlaFenSecurity;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly KeyValueFile _store = new KeyValueFile("securestorage.txt");

        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(_store.TryGet(key, out var value) ? DataCryptography.Decrypt(value) : null);
        }

        public static Task SetAsync(string key, string value)
        {
            _store.Set(key, DataCryptography.Encrypt(value));
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            bool exists = _store.TryGet(key, out _);
            _store.Remove(key);
            return exists;
        }
    }
}
