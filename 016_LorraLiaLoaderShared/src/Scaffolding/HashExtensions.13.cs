using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class HashExtensions
    {
        /// <summary>
        /// SHA-512 yields 64 bytes. Each byte is appended as lowercase hex with no zero padding, so
        /// 0x0A becomes "a" and 0xFF becomes "ff". The result is therefore 64 to 128 characters
        /// long.
        /// </summary>
        public static string ComputeHash(byte[] data)
        {
            using (var sha512 = SHA512.Create())
            {
                var computedHash = sha512.ComputeHash(data);
                var hashString = string.Empty;
                for(var i = 0; i < computedHash.Length; i++)
                {
                    hashString += Convert.ToString(computedHash[i], 16);
                }

                return hashString;
            }
        }

        public static string ComputeHash(string text)
        {
            // The text is encoded as UTF-8, so both sides must hash the same string form to get
            // matching results.
            var buffer = Encoding.UTF8.GetBytes(text);
            return ComputeHash(buffer);
        }
    }
}
