/*
 * Derives an identifier by hashing bytes, or a string's UTF-8 bytes, with SHA-512, then writing
 * the 64-byte digest as 128 uppercase hex characters.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TordaLor;

namespace LorraLia.Loader.Shared.Security
{
    internal sealed class LicenseUniqueIdGenerator : ILicenseUniqueIdGenerator
    {
        /// <summary>
        /// One SHA512 instance is kept and reused for every call on this object.
        /// </summary>
        private readonly SHA512 hash = SHA512.Create();

        public string Generate(byte[] data)
        {
            Guard.ArgumentNotNull(data, nameof(data));

            return ConvertHashToString(hash.ComputeHash(data));
        }

        public string Generate(string data)
        {
            Guard.ArgumentNotNull(data, nameof(data));

            var buffer = Encoding.UTF8.GetBytes(data);
            return Generate(buffer);
        }

        private static string ConvertHashToString(byte[] data)
        {
            var sep = "";
            // X2 writes each byte as two uppercase hex digits, e.g. 10 becomes "0A", and the empty
            // separator joins them into one unbroken string.
            return string.Join(sep, data.Select(x => x.ToString("X2")));
        }
    }
}
