/*
 * Hashes bytes, or text encoded as UTF-8, with SHA-512 and returns the 64-byte digest as unpadded
 * base64url, which is 86 characters.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class HashExtensions
    {
        public static string HashBytes(byte[] bytes)
        {
            using var hasher = SHA512.Create();
            var hash = hasher.ComputeHash(bytes);
            return Base64UrlEncoder.Encode(hash);
        }

        public static string HashText(string text)
        {
            // Null is hashed as the empty string, so both inputs give the same result.
            return HashBytes(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }
}
