/*
 * Hashes data with MD5 and returns the 16-byte digest as 32 lowercase hex characters; ComputeHash
 * first encodes a string as UTF-8.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class Hashing
    {
        public static string ToHexString(byte[] data)
        {
            var hash = MD5.Create().ComputeHash(data);
            return string.Concat(hash.Select(x => x.ToString("x2")));
        }
        
        public static string ComputeHash(string data)
        {
            return ToHexString(Encoding.UTF8.GetBytes(data));
        }
    }
}
