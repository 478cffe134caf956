/*
 * Computes a SHA-512 digest of bytes, or of the UTF-8 bytes of a string, and returns it in text
 * form from ToHex.
 */
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static partial class HashUtilities
    {
        public static string ComputeHexFromBytes(byte[] salt)
        {
            var provider = new SHA512CryptoServiceProvider();
            // SHA-512 always yields a 64-byte digest, whatever the input length.
            var saltedSaltedHash = provider.ComputeHash(salt);
            
            return ToHex(saltedSaltedHash);
        }
        
        public static string ComputeHexFromText(string plainText)
        {
            return ComputeHexFromBytes(Encoding.UTF8.GetBytes(plainText));
        }
    }
}
