/*
 * Hashes a string, as its UTF-8 bytes, or a byte array with SHA-256 and returns the digest as
 * Base64 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class HashHelper {
    public static string ComputeStringHash(string value)
    {
        var bytes = Encoding.UTF8.GetBytes(value);
        return ComputeHexHash(bytes);
    }
    
    public static string ComputeHexHash(byte[] contentBytes)
    {
        using(var sha256 = SHA256.Create())
        {
            var hashedBytes = sha256.ComputeHash(contentBytes);
            // The 32-byte digest always yields 44 Base64 characters ending in a single '='.
            return Convert.ToBase64String(hashedBytes);
        }
    }
}
