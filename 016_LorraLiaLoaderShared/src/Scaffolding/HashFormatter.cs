using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Produces lowercase hex digests; MD5 always gives 16 bytes, so the result is 32 characters.
    /// </summary>
    public static class HashFormatter
    {
        public static string ComputeHashHex(byte[] data)
        {
            var md5 = MD5.Create();
            var hash = md5.ComputeHash(data);

            var sb = new StringBuilder();
            
            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (var i = 0; i < hash.Length; i++)
            {
                // "x2" pads each byte to two lowercase digits, e.g. 10 becomes "0a", keeping a
                // fixed length.
                sb.Append(hash[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sb.ToString();
        }

        /// <summary>
        /// The input must be Base64 text; it is decoded to bytes before hashing, and invalid Base64
        /// throws FormatException.
        /// </summary>
        public static string ComputeStringHash(string email)
        {
            return ComputeHashHex(Convert.FromBase64String(email));
        }
    }
}
