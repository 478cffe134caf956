/*
 * Turns its input into a SHA-256 digest and formats that digest with HexToString. ToHexString
 * hashes the raw bytes rather than formatting them, and HashText first encodes text as UTF-8, so
 * HashText(s) equals ToHexString of the UTF-8 bytes of s.
 */
using System.Security.Cryptography;
using System.Text;

using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class ByteStringExtensions
    {
        public static string ToHexString(byte[] value)
        {
            using var hasher = SHA256.Create();
            var hashValue = hasher.ComputeHash(value);
            var result = hashValue.HexToString();
            return result;
        }

        public static string HashText(string text)
        {
            using var hasher = SHA256.Create();
            var utf8EncodedString = Encoding.UTF8.GetBytes(text);
            var hashValue = hasher.ComputeHash(utf8EncodedString);
            var result = hashValue.HexToString();
            return result;
        }
    }
}
