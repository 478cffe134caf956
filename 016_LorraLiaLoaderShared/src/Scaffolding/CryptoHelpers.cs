/*
 * Hashes bytes with SHA-512 and returns the 64-byte digest as 128 uppercase hex characters with no
 * dashes. The string overload hashes the UTF-8 bytes of its input.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class CryptoHelpers
    {
        public static string ComputeHashString(byte[] data)
        {
            using var sha = SHA512.Create();
            var hash = sha.ComputeHash(data);
            return BitConverter.ToString(hash).Replace("-", "");
        }

        public static string ComputeStringHash(string value)
        {
            return ComputeHashString(Encoding.UTF8.GetBytes(value));
        }
    }
}
