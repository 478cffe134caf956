/*
 * Produces lowercase hex strings, including MD5 digests of text that is first encoded as UTF-32.
 */
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class HashHelper
{
    public static string ToHexString(byte[] bytes)
    {
        // Writes two characters per byte: {0x0A, 0xFF} gives "0aff".
        var sb = new StringBuilder(2 * bytes.Length);

        foreach (var b in bytes)
        {
            sb.AppendFormat("{0:x2}", b);
        }

        return sb.ToString();
    }

    public static string GetMd5Hash(string input)
    {
        using (var md5 = MD5.Create())
        {
            // UTF-32 uses four bytes per character, so this digest differs from MD5 over the UTF-8
            // bytes of the same text.
            var inputBytes = Encoding.UTF32.GetBytes(input);
            var hashBytes = md5.ComputeHash(inputBytes);
            return ToHexString(hashBytes);
        }
    }
}
