/*
 * Hash helpers: ComputeSha256 encodes text as code page 1252 bytes, and ToHexString returns the
 * SHA-256 of a byte array as 64 lowercase hex characters.
 */
namespace LorraLia.Loader.Shared.Scaffolding;

using System;
using System.Security.Cryptography;

public static class TextConversionExtensions
{
    public static string ToHexString(byte[] content)
    {
        using SHA256 sha256 = SHA256.Create();
        var hash = sha256.ComputeHash(content);
        // Retorna a representação hexadecimal do hash
        return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
    }
    
    public static string ComputeSha256(string content)
    {
        // The result depends on the code page 1252 bytes, so characters outside that code page are
        // not kept as they are.
        return ToHexString(System.Text.Encoding.GetEncoding(1252).GetBytes(content));
    }
}
