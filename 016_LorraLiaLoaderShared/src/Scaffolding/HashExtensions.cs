/*
 * Turns bytes into lowercase two-digit hex text, either directly or after taking an MD5 hash of a
 * string's UTF-8 bytes.
 */
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class HashExtensions
{
    /// <summary>
    /// Hex-encodes the bytes as given, without hashing them: {0x0A, 0xFF} gives "0aff".
    /// </summary>
    public static string ComputeHashHex(byte[] inputBytes)
    {
        var sb = new StringBuilder();
        foreach (var t in inputBytes)
        {
            sb.Append(t.ToString("x2"));
        }

        return sb.ToString();
    }
    
    public static string ComputeStringHash(string input)
    {
        using var md5 = MD5.Create();
        // MD5 always yields 16 bytes, so the result is 32 hex characters.
        var inputBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
        var sb = new StringBuilder();
        foreach (var t in inputBytes)
        {
            sb.Append(t.ToString("x2"));
        }

        return sb.ToString();
    }
}
