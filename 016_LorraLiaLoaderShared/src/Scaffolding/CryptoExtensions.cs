/*
 * Static helpers that Base64-encode bytes, or hash a string's UTF-8 bytes with SHA-256 and return
 * the digest as Base64 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class CryptoExtensions
    {
        public static string ToBase64(byte[] data)
        {
            return Convert.ToBase64String(data);
        }
        
        public static string ComputeStringHash(string str)
        {
            // The SHA-256 digest is 32 bytes, so the result is always 44 Base64 characters, one of
            // them padding.
            var data = SHA256.HashData(Encoding.UTF8.GetBytes(str));
            return Convert.ToBase64String(data);
        }
    }
}
