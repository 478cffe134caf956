/*
 * Produces lowercase hexadecimal SHA-256 digests of text or bytes.
 */
using System;
using System.Buffers;
using System.Security.Cryptography;
using System.Text;
using LorraLia.Loader.Shared.Api;
using TordaLor;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class StringEncoding
    {
        public static string TextToHash(string str)
        {
            // Text is encoded as UTF-8 first, and any string yields 64 hex characters; a null
            // string throws.
            return BytesToText(Encoding.UTF8.GetBytes(str));
        }
        
        public static string BytesToText(byte[] bytes)
        {
            using var hashAlgorithm = SHA256.Create();
            var hashBytes = hashAlgorithm.ComputeHash(bytes);
            // BitConverter gives output in the form "0A-FF"; removing the dashes and lowering the
            // case turns it into "0aff".
            return BitConverter.ToString(hashBytes).Replace("-", "").ToLower()!;
        }

    }
}
