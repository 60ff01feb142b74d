// Replacement of ZenlaFenSecurity.DataCryptography (not served): AES-256-CBC with a random key
// generated on first use for this install and kept in "datakey.bin" of the app-data folder.
// Output: Base64(IV + cipher text).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Stubs.Common;

namespace ZenlaFenSecurity
{
    public static class DataCryptography
    {
        private static readonly object _lock = new object();

        public static string Encrypt(string plainText)
        {
            if (plainText == null) return null;
            using (var aes = Aes.Create())
            {
                aes.Key = InstallKey();
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plain = Encoding.UTF8.GetBytes(plainText);
                    var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    var output = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, output, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, output, aes.IV.Length, cipher.Length);
                    return Convert.ToBase64String(output);
                }
            }
        }

        public static string Decrypt(string cipherText)
        {
            if (cipherText == null) return null;
            var input = Convert.FromBase64String(cipherText);
            using (var aes = Aes.Create())
            {
                aes.Key = InstallKey();
                var iv = new byte[16];
                Buffer.BlockCopy(input, 0, iv, 0, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(input, iv.Length, input.Length - iv.Length));
                }
            }
        }

        private static byte[] InstallKey()
        {
            lock (_lock)
            {
                var path = AppData.PathOf("datakey.bin");
                if (!File.Exists(path))
                {
                    var key = new byte[32];
                    using (var random = RandomNumberGenerator.Create()) random.GetBytes(key);
                    File.WriteAllBytes(path, key);
                }
                return File.ReadAllBytes(path);
            }
        }
    }
}
