/*
 * Turns text or bytes into a SHA3-256 digest written as hex: the string overload encodes UTF-8 and
 * hands the bytes to the byte overload, which hashes them with BouncyCastle.
 */
using System;
using System.Text;
using Org.BouncyCastle.Crypto.Digests;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class ByteStringConverter
{
    public static string ToBase64String(byte[] value)
    {
        var digest = new Sha3Digest(256);
        digest.BlockUpdate(value, 0, value.Length);
        var hash = new byte[digest.GetDigestSize()];
        digest.DoFinal(hash, 0);
        // BitConverter writes uppercase byte pairs joined by dashes; removing the dashes leaves 64
        // hex characters for the 32-byte digest.
        return BitConverter.ToString(hash).Replace("-", string.Empty);
    }
    
    public static string FromStringToHash(string value)
    {
        return ToBase64String(Encoding.UTF8.GetBytes(value));
    }
}
