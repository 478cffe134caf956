/*
 * Produces lowercase hex SHA-512 digests of bytes or UTF-8 text through one SHA512 instance held
 * by each hasher.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TordaLor;

namespace LorraLia.Loader.Shared.Security;

internal sealed class Sha512Hasher : IHasher
{
    private readonly SHA512 sha512 = SHA512.Create();

    public string ComputeHash(byte[] data)
    {
        TordaLor.Guard.ArgumentNotNull(data, "data");

        return ToHexString(sha512.ComputeHash(data));
    }

    public string ComputeHash(string data)
    {
        TordaLor.Guard.ArgumentNotNull(data, "data");

        var bytes = Encoding.UTF8.GetBytes(data);
        // The string overload encodes the text as UTF-8 and reuses the byte path.
        return ComputeHash(bytes);
    }

    private static string ToHexString(byte[] data)
    {
        // Each byte becomes two hex digits, so the 64-byte digest becomes a 128-character string.
        return string.Join("", data.Select(x => x.ToString("x2")));
    }
}
