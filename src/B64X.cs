using System;
using System.Text;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// Light obfuscation for values kept in PlayerPrefs and memory. Encrypt XORs the UTF-8 bytes with
    /// the key, repeated, and Base64-encodes the result; Decrypt reverses it exactly. Encode/Decode are
    /// plain Base64 of UTF-8. A null text counts as empty, so results are never null.
    /// </summary>
    public static class B64X
    {
        public static string Encrypt(string text, string key)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text ?? string.Empty), key));
        }

        public static string Decrypt(string text, string key)
        {
            return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text ?? string.Empty), key));
        }

        public static string Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        public static string Decode(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text ?? string.Empty));
        }

        private static byte[] Xor(byte[] data, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key ?? string.Empty);
            if (keyBytes.Length == 0)
                return data;

            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= keyBytes[i % keyBytes.Length];
            }
            return data;
        }
    }
}
