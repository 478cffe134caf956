using System.Security.Cryptography;
using System.Text;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class PrimitiveExtensions
{
    /// <summary>
    /// Despite the name, the result is lowercase hex, not Base64: 32 hash bytes give 64 characters,
    /// as "x2" writes two per byte.
    /// </summary>
    public static string SHA256Base64(byte[] data)
    {
        var builder = new StringBuilder();
        using var sha256 = SHA256.Create();
        var transformBlock = sha256.ComputeHash(data);
        foreach (var b in transformBlock)
        {
            builder.Append(b.ToString("x2"));
        }

        return builder.ToString();
    }
        
        
    public static string SHA256Base64(string data)
    {
        // The string's bytes come from TordaLor's AsBytes, so both sides must use the same
        // encoding to get equal hashes.
        return SHA256Base64(data.GuardNotNull(nameof(data)).AsBytes());
    }
}
