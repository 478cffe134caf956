/*
 * Turns bytes into uppercase hex and hashes UTF-8 text with SHA-512.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class EncodingHelpers
{
    public static string ToHexString(byte[] content)
    {
        // BitConverter gives "0A-FF"; removing the dashes yields "0AFF".
        return BitConverter.ToString(content).Replace("-", string.Empty);
    }

    public static string ComputeHash(string content)
    {
        using var sha512 = SHA512.Create();
        // The 64-byte digest always becomes 128 hex characters.
        return ToHexString(sha512.ComputeHash(Encoding.UTF8.GetBytes(content)));
    }
}
