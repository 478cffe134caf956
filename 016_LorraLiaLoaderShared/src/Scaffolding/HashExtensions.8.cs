/*
 * Hashes bytes, or text encoded as UTF-8, with SHA-256 and returns the digest as Base64; the
 * 32-byte digest always encodes to 44 characters ending in '='.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class HashExtensions
{
    public static string ComputeHash(byte[] source)
    {
        using var sha = SHA256.Create();
        return Convert.ToBase64String(sha.ComputeHash(source));
    }
    
    public static string ComputeHashOfText(string source)
    {
        var bytes = Encoding.UTF8.GetBytes(source);
        return ComputeHash(bytes);
    }
}
