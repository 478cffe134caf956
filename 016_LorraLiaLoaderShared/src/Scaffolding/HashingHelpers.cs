/*
 * Computes SHA-512 digests of bytes or UTF-8 text and returns them as Base64 strings.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.CompilerServices;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class HashingHelpers
    {
        public static String ComputeHashFromBytes(byte[] data)
        {
            // SHA-512 gives 64 bytes, so the Base64 result is always 88 characters long.
            var hashData = SHA512.Create().ComputeHash(data);
            return Convert.ToBase64String(hashData);
        }
        
        public static String ComputeHashFromText(String text)
        {
            // UTF-8 fixes the byte form so that equal text always yields the same hash; a null
            // text makes GetBytes throw.
            var data = Encoding.UTF8.GetBytes(text);
            return ComputeHashFromBytes(data);
        }
    }
}
