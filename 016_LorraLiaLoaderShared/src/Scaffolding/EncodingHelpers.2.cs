using System;
using System.Security.Cryptography;
using System.Text;
using Unity;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// SHA-256 helpers producing hex strings.
    /// </summary>
    public static class EncodingHelpers
    {
        public static string ToHexString(byte[] assemblyFile)
        {
            using var sha = new SHA256Managed();
            var hash = sha.ComputeHash(assemblyFile);
            // Output is uppercase hex with no separators, 64 characters long.
            return BitConverter.ToString(hash).Replace("-", "");
        }
        
        /// <summary>
        /// Hashes the UTF-8 bytes of the input and returns 64 lowercase hex characters; this
        /// differs in case from ToHexString, so the two outputs must not be compared directly.
        /// </summary>
        public static string EncodeText(string input)
        {
            var hashString = new SHA256Managed();
            var hex = "";
            var x = hashString.ComputeHash(Encoding.UTF8.GetBytes(input));
            foreach (var b in x)
            {
                hex += $"{b:x2}";
            }
            
            return hex;
        }
    }
}
