/*
 * Formats bytes as lowercase hex, and hashes text with SHA-1 over its UTF-16 bytes. For example,
 * {0xAB, 0x01} becomes "ab01", and a SHA-1 result is 40 hex characters.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class HashHelpers
{
    public static string ComputeHashString(byte[] data)
    {
        // Hex-encodes the bytes as given, without hashing them.
        return BitConverter.ToString(data).Replace("-", "").ToLowerInvariant();
    }

    public static string ComputeStringHash(string text)
    {
        // A null text throws from Encoding.GetBytes.
        return string.Join("", SHA1.Create().ComputeHash(Encoding.Unicode.GetBytes(text)).Select((Func<byte, string>)(a => a.ToString("x2"))));
    }
}
