/*
 * Renders bytes as lowercase hex, two digits per byte, and hex-encodes a string by passing its
 * UTF-8 bytes through the same path.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class HashHelpers
    {
        public static string HashBytesToHex(byte[] bytes)
        {
            // Null or empty input returns an empty string instead of throwing; for example {0x0A,
            // 0xFF} becomes "0aff".
            if (bytes == null || bytes.Length <= 0)
            {
                return string.Empty;
            }
            var builder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append(bytes[i].ToString("x2"));
            }
            return builder.ToString();
        }

        public static string HashStringToHex(string inputString)
        {
            var bytes = Encoding.UTF8.GetBytes(inputString);
            return HashBytesToHex(bytes);
        }
    }
}
