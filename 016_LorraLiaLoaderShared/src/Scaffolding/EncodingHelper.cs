/*
 * Converts bytes to lowercase hexadecimal, and converts text to the hex form of its UTF-8 SHA-512
 * digest by hashing first and then delegating to EncodeBytes.
 */
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class EncodingHelper
{
    public static string EncodeBytes(byte[] bytes)
    {
        // Capacity is two characters per byte, so a 64-byte SHA-512 digest gives a 128-character
        // string.
        var builder = new StringBuilder(bytes.Length * 2);
        foreach (var b in bytes)
            builder.AppendFormat("{0:x2}", b);
        return builder.ToString();
    }

    public static string EncodeText(string strToHash)
    {
        var bytes = Encoding.UTF8.GetBytes(strToHash);
        using var hashstring = SHA512.Create();
        var hash = hashstring.ComputeHash(bytes);

        return EncodeBytes(hash);
    }
}
