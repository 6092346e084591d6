using System;
using System.Security.Cryptography;
using System.Text;

namespace MacMBoxExport
{
    /// <summary>
    /// Results of reading the licence file.
    /// </summary>
    public enum TExceptionError
    {
        NO_ERROR = 0,
        PROBLEMATIC_LIC = 1
    }

    /// <summary>
    /// Line numbers of the licence file's fields, in the order CreateNewConfigFileWithLicKey
    /// writes them; line 0 is the header.
    /// </summary>
    public enum RECORDTOFETCH
    {
        TYPE = 1,
        EMAIL = 2,
        KEY = 3,
        LT = 4,
        X2B4 = 5
    }

    /// <summary>
    /// Encrypts the licence file's lines with AES, keyed by the SHA-256 of the key string, and
    /// writes them as Base64. Decrypt with the same key gives the text back.
    /// </summary>
    public static class Security
    {
        public static string Encrypt(string text, string key)
        {
            using (Aes aes = Create(key))
            {
                byte[] data = Encoding.UTF8.GetBytes(text ?? string.Empty);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt(string text, string key)
        {
            using (Aes aes = Create(key))
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        static Aes Create(string key)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty));
            Aes aes = Aes.Create();
            aes.Key = hash;
            aes.IV = MD5.HashData(hash);
            return aes;
        }
    }
}
