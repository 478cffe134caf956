/*
 * Hashes bytes with a 512-bit BLAKE2b digest and renders the 64-byte result as a 128-character
 * uppercase hex string. HashText first converts text with GetAsciiBytes, then passes the bytes
 * through the same routine.
 */
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using JetBrains.Annotations;
using TordaLor.Native;
using Standard.Licensing.Security.Cryptography;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class HashExtensions
{
    [Pure, NotNull]
    public static string ToHexString([NotNull] byte[] uniqueMachineKey)
    {
        byte[] keyBytes;
        var sha = new Blake2bDigest(512);
        sha.BlockUpdate(uniqueMachineKey, 0, uniqueMachineKey.Length);
        keyBytes = new byte[sha.GetDigestSize()];
        sha.DoFinal(keyBytes, 0);

        var builder = new StringBuilder();
        foreach (var item in keyBytes)
        {
            // "X2" writes every byte as exactly two uppercase hex digits, for example 10 becomes
            // "0A", so the output length stays fixed.
            builder.Append(item.ToString("X2"));
        }

        return builder.ToString();
    }

    [Pure, NotNull]
    public static string HashText([NotNull] string str)
    {
        return ToHexString(str.GetAsciiBytes());
    }
}
