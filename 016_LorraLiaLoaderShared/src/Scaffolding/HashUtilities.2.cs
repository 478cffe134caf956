/*
 * Computes SHA-512 digests and renders them as lowercase hex; the string overload UTF-8 encodes
 * its input and then follows the byte path.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class HashUtilities
{
    public static string GetSha512HashString(byte[] content)
    {
        using var sha1 = SHA512.Create();
        var hash = sha1.ComputeHash(content);
        // Each of the 64 hash bytes becomes two lowercase hex digits (byte 10 gives "0a"), so the
        // result is always 128 characters long.
        var text = string.Join("",
            from h in hash
            select string.Format(
                "{0:x2}",
                h));
        return text;
    }
    
    public static string GetSha512HashString(string content)
    {
        return GetSha512HashString(Encoding.UTF8.GetBytes(content));
    }
}
