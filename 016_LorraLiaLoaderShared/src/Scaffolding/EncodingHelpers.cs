/*
 * Both helpers return the SHA-256 digest of their input as hex text, so the result cannot be
 * turned back into the input; text is hashed as UTF-8.
 */
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class EncodingHelpers
    {
        public static string ToHexString(byte[] source)
        {
            HashAlgorithm alg = new SHA256CryptoServiceProvider();
            return Hex.BytesToHex(alg.ComputeHash(source));
        }
        
        public static string EncodeText(string source)
        {
            HashAlgorithm alg = new SHA256CryptoServiceProvider();
            // A null source throws ArgumentNullException from Encoding.UTF8.GetBytes.
            return Hex.BytesToHex(alg.ComputeHash(Encoding.UTF8.GetBytes(source)));
        }
    }
}
