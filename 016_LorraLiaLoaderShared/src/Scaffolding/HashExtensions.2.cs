/*
 * Hashes bytes, or text encoded as UTF-8, with MD5 and formats the digest as text.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class HashExtensions
    {
        public static string ToHexString(byte[] bytes)
        {
            using (var md5 = MD5.Create())
            {
                var result = md5.ComputeHash(bytes);
                // The 16-byte digest goes to a byte-array ToHexString extension from an imported
                // namespace, not back to this method.
                return result.ToHexString();
            }
        }

        public static string ComputeStringHash(string str)
        {
            var bytes = Encoding.UTF8.GetBytes(str);
            return ToHexString(bytes);
        }
    }
}
