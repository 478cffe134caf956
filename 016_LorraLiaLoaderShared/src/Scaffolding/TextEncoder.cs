/*
 * Turns bytes into Base64 with every '+' swapped for '_', and EncodeText swaps '_' back. Standard
 * Base64 never contains '_', so EncodeText(EncodeBytes(b)) restores plain Base64; '/' and '=' stay
 * as they are.
 */
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class TextEncoder
{
    public static string EncodeBytes(byte[] bytes)
    {
        return Convert.ToBase64String(bytes).Replace("+", "_");
    }

    public static string EncodeText(string text)
    {
        return text.Replace("_", "+");
    }
}
