using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

/// <summary>
/// SHA-256 helpers returning lowercase hex, 64 characters for the 32-byte hash.
/// </summary>
public static class CryptoExtensions
{
    /// <summary>
    /// Hashes the bytes before encoding, so the result is a SHA-256 digest and never the hex of the
    /// input itself.
    /// </summary>
    public static string ToHexString(byte[] bytes)
    {
        using var sha = SHA256.Create();
        var hash = sha.ComputeHash(bytes);
        var hashString = string.Concat(Array.ConvertAll(hash, x => x.ToString("x2")));
        return hashString;
    }
    
    public static string ComputeSha256Hash(string text)
    {
        using var sha = SHA256.Create();
        // The text is hashed as UTF-8, so the same string gives the same hash on every platform.
        var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
        var hashString = string.Concat(Array.ConvertAll(hash, x => x.ToString("x2")));
        return hashString;
    }
}
