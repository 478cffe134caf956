using System;
using System.Security.Cryptography;
using System.Text;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class TextEncoding
{
    public static string EncodeText(string text)
    {
        // Text is hashed as UTF-8, so the same string gives the same result on every platform.
        return EncodeBytes(Encoding.UTF8.GetBytes(text));
    }
    
    public static string EncodeBytes(byte[] buffer)
    {
        // Produces a SHA-256 digest, Base64 encoded: 32 bytes become 44 characters.
        var sha256 = SHA256.Create();
        var hashData = sha256.ComputeHash(buffer);
        return Convert.ToBase64String(hashData);
    }
}
