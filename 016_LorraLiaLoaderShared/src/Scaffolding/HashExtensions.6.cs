/*
 * Hashes bytes, or text encoded as UTF-8, with SHA-512 and returns the digest as lowercase hex.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using TordaLor;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class HashExtensions
{
    public static string ComputeHashHex(byte[] data)
    {
        using (var sha = SHA512.Create())
        using (var stream = new MemoryStream(data))
        {
            // The 64 digest bytes print as "AB-CD-..."; dropping the hyphens and lowercasing gives
            // 128 hex characters.
            return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "").ToLower();
        }
    }

    public static string ComputeStringHash(string text)
    {
        return ComputeHashHex(Encoding.UTF8.GetBytes(text));
    }
}
