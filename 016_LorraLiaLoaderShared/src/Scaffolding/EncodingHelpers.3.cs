/*
 * Turns bytes, or text first encoded as UTF-8, into their MD5 digest and passes that digest
 * through HexStr to get the returned string.
 */
using System.Security.Cryptography;
using System.Text;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class EncodingHelpers
    {
        public static string BytesToString(byte[] bytes)
        {
            using (var md5 = MD5.Create())
            {
                // MD5 yields 16 bytes whatever the input length. The hash instance is disposed
                // after each call.
                return md5.ComputeHash(bytes).HexStr();
            }
        }
        
        public static string EncodeText(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            // A null text throws from Encoding.GetBytes before any hashing.
            return BytesToString(bytes);
        }
    }
}
