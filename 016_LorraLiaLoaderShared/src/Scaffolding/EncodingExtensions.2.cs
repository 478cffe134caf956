using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Text hashing helpers that return uppercase hex without separators.
    /// </summary>
    public static class EncodingExtensions
    {
        /// <summary>
        /// SHA-1 yields 20 bytes, so the result is always 40 hex characters, for example
        /// "A94A8FE5..." with no dashes.
        /// </summary>
        public static string FormatBytes(byte[] data)
        {
            var hash = SHA1.Create().ComputeHash(data);
            var hex = BitConverter.ToString(hash);
            return hex.Replace("-", "");
        }

        /// <summary>
        /// The text is UTF-8 encoded before hashing, so callers on both sides must agree on that
        /// encoding.
        /// </summary>
        public static string NormalizeText(string str) => FormatBytes(Encoding.UTF8.GetBytes(str));
    }
}
