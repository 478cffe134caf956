/*
 * Hashes text with SHA-256 over its UTF-8 bytes and returns the digest as uppercase hex, 64
 * characters for any non-empty input.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class TextExtensions
{
    public static string ToHexString(byte[] bytes)
    {
        // BitConverter gives dash-separated pairs, for example bytes 0x0A, 0xFF become "0A-FF",
        // and removing the dashes leaves "0AFF".
        return BitConverter.ToString(bytes).Replace("-", string.Empty);
    }

    public static string ComputeHash(string text)
    {
        // Null and empty input both give an empty string, not the hash of zero bytes.
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        using var algorithm = SHA256.Create();
        return ToHexString(algorithm.ComputeHash(Encoding.UTF8.GetBytes(text)));
    }
}
