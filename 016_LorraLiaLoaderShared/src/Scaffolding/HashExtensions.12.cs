/*
 * Computes SHA-256 digests and renders them as lowercase hex text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class HashExtensions
{
    public static string EncodeBytes(byte[] data)
    {
        using var hashAlgo = SHA256.Create();
        var hashBytes = hashAlgo.ComputeHash(data);

        // BitConverter gives dash-separated pairs like "AB-CD"; removing dashes and lowering turns
        // the 32-byte hash into 64 hex characters.
        return BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLower();
    }
    
    public static string EncodeText(string value)
    {
        // Text is hashed as its UTF-8 bytes.
        var bytes = Encoding.UTF8.GetBytes(value);
        return EncodeBytes(bytes);
    }
}
