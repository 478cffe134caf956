/*
 * Computes SHA-1 digests as 40-character lowercase hex strings, for a string or a byte array.
 */
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class SecurityUtils
    {
        public static string GetSha1(string str)
        {
            // Encoding.Unicode is UTF-16 little-endian, so the digest differs from one of the same
            // text's UTF-8 bytes.
            var enc = Encoding.Unicode;
            var buffer = enc.GetBytes(str);
            var cryptoTransformSha1 = new SHA1CryptoServiceProvider();
            // BitConverter gives "AB-CD-..."; removing dashes and lowercasing yields plain hex.
            var hash = BitConverter.ToString(cryptoTransformSha1.ComputeHash(buffer)).Replace("-", "").ToLower();
            return hash;
        }

        public static string GetSha1(byte[] buffer)
        {
            var cryptoTransformSha1 = new SHA1CryptoServiceProvider();
            var hash = BitConverter.ToString(cryptoTransformSha1.ComputeHash(buffer)).Replace("-", "").ToLower();
            return hash;
        }
    }
}
