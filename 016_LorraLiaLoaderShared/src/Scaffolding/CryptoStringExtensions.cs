using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class CryptoStringExtensions
    {
        /// <summary>
        /// UTF-8 bytes of the text, hashed with SHA-256 and returned as 64 lowercase hex
        /// characters. Null input throws from GetBytes.
        /// </summary>
        public static string EncodeText(string self)
        {
            var stringBytes = Encoding.UTF8.GetBytes(self);
            return BytesToText(stringBytes);
        }

        public static string BytesToText(byte[] bytes)
        {
            using (var hash = SHA256Managed.Create())
            {
                var builder = new StringBuilder();
                foreach (var b in hash.ComputeHash(bytes))
                {
                    // "x2" gives two lowercase hex digits per byte, for example 10 becomes "0a".
                    builder.Append(b.ToString("x2").ToLower());
                }
                return builder.ToString();
            }
        }
    }
}
