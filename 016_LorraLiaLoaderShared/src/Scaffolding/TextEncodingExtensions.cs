using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Turns bytes or text into a lowercase hex MD5 digest.
    /// </summary>
    public static class TextEncodingExtensions
    {
        /// <summary>
        /// The result is always 32 hex characters, two per byte of the 16-byte hash, for example
        /// byte 0x0A becomes "0a".
        /// </summary>
        public static string EncodeBytes(byte[] buffer)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(buffer);
                var sb = new StringBuilder();
                foreach (var b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }

                return sb.ToString();
            }
        }

        public static string EncodeText(string value)
        {
            // A null string is hashed as empty text, so null and "" give the same digest.
            return EncodeBytes(Encoding.UTF8.GetBytes(value ?? string.Empty));
        }
    }
}
