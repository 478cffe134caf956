/*
 * Hashes text as UTF-8 with SHA-256 and returns 64 uppercase hex digits; bytes AB 01 render as
 * "AB-01", then the dashes are removed to give "AB01".
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class TextHashing
{
    public static string ToHexString(byte[] data)
    {
        return BitConverter.ToString(data).Replace("-", string.Empty, StringComparison.Ordinal);
    }
    
    public static string ComputeHash(string clearText)
    {
        return ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(clearText)));
    }
}
