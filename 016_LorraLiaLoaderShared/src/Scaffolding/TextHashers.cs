/*
 * Computes MD5 digests, from raw bytes or from text, rendered as 32 lowercase hex characters
 * without separators.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class TextHashers
    {
        public static string HashBytes(byte[] input)
        {
            var hashBytes = MD5.Create().ComputeHash(input);
            return BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();
        }
        
        public static string HashText(string input)
        {
            // ASCII encoding turns non-ASCII characters into '?', so such strings can share a
            // hash.
            var hashBytes = MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(input));
            return BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();
        }
    }
}
