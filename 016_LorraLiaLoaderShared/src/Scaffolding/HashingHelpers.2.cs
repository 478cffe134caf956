/*
 * Turns bytes, or text as UTF-8 bytes, into Base64 with '+' and '/' swapped for '%' and '!'.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Security;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class HashingHelpers
    {
        public static string EncodeBytes(byte[] value)
        {
            // Example: bytes FB FF give "+/8=", which becomes "%!8="; the '=' padding is kept.
            return Convert.ToBase64String(value)
                .Replace("+", "%")
                .Replace("/", "!")
                .Replace("\r\n", "$");
        }

        public static string EncodeString(string value)
        {
            return EncodeBytes(Encoding.UTF8.GetBytes(value));
        }
    }
}
