/*
 * Computes a SHA-512 hash of a string's ASCII bytes and returns it as lowercase hex.
 */
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class HashHelper
{
    public static string BytesToHexString(byte[] data)
    {
        var hashBuilder = new StringBuilder();
        foreach (var value in data)
        {
            // "x2" gives two lowercase digits per byte, e.g. 10 becomes "0a".
            hashBuilder.Append(value.ToString("x2"));
        }
        return hashBuilder.ToString();
    }

    public static string ComputeStringHash(string data)
    {
        SHA512 sha = new SHA512CryptoServiceProvider();
        // The ASCII encoding turns non-ASCII characters into '?', so "é" and "?" hash alike; the
        // result is 128 hex characters.
        var hashBuilder = BytesToHexString(sha.ComputeHash(Encoding.ASCII.GetBytes(data)));
        return hashBuilder;
    }
}
