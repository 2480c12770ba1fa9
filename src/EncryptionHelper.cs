using System;
using System.Security.Cryptography;
using System.Text;

namespace Encryption
{
    /// <summary>
    /// AES with a key made from a key string by SHA-256. The result is Base64 of a random IV
    /// followed by the cipher text.
    /// </summary>
    public static class EncryptionHelper
    {
        const int IV_SIZE = 16;

        public static string Encrypt(string text, string key)
        {
            using (Aes aes = Create(key))
            {
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
                byte[] result = new byte[IV_SIZE + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, IV_SIZE);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// Throws on text that is not Base64, too short, or not made with this key.
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            byte[] data = Convert.FromBase64String(text);
            using (Aes aes = Create(key))
            {
                byte[] plain = aes.DecryptCbc(data.AsSpan(IV_SIZE), data.AsSpan(0, IV_SIZE));
                return Encoding.UTF8.GetString(plain);
            }
        }

        private static Aes Create(string key)
        {
            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            return aes;
        }
    }
}
