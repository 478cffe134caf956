using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Produces the hex digest used for text such as password hashes.
    /// </summary>
    public static class EncodingExtensions
    {
        public static string EncodeBytes(byte[] input)
        {
            using var md5 = MD5.Create();
            var hashBytes = md5.ComputeHash(input);
            
            // step 2, convert byte array to hex string
            var sb = new StringBuilder();
            for (var i = 0; i < hashBytes.Length; i++)
            {
                // "X2" gives two uppercase hex digits per byte, so a 16-byte digest becomes a
                // 32-character string.
                sb.Append(hashBytes[i].ToString("X2"));
            }
            return sb.ToString();
        }
        
        public static string EncodeString(string input)
        {
            // Null or empty input gives null rather than the digest of zero bytes.
            if (string.IsNullOrEmpty(input))
            {
                return null;
            }
            // UTF-8 encoding keeps every character distinct, and ASCII text gives the same bytes
            // as before.
            var inputBytes = Encoding.UTF8.GetBytes(input);
            return EncodeBytes(inputBytes);
        }
    }
}
