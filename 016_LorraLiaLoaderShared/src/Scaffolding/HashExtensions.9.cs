/*
 * Converts bytes to lowercase hex, and produces the MD5 digest of a string as that hex text.
 */
using System.Linq;
using System.Text;
using TordaLor.Scaffolding;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class HashExtensions
    {
        
        public static string ComputeHash(byte[] hash)  
        {  
            var builder = new StringBuilder();
            
            for (var i = 0; i < hash.Length; i++)
            {
                // x2 pads each byte to two lowercase digits, so byte 10 becomes 0a and a 16-byte
                // MD5 digest gives 32 characters.
                builder.Append(hash[i].ToString("x2"));
            }
            
            return builder.ToString();
        }

        public static string ComputeHashOfText(string input)
        {
            var md5 = System.Security.Cryptography.MD5.Create();
            // ASCII encoding turns non-ASCII characters into '?', so texts that differ only in
            // such characters produce the same hash.
            var inputBytes = Encoding.ASCII.GetBytes(input);
            var hash = md5.ComputeHash(inputBytes);

            return ComputeHash(hash);
        }  
    }
}
