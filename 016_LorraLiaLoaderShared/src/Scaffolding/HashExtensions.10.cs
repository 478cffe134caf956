/*
 * Hex-encodes bytes as uppercase pairs with no separators, so bytes 0x0A, 0xFF become "0AFF".
 * EncodeText first converts the text to bytes and then hex-encodes those bytes.
 */
using System;
using TordaLor.Helpers;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class HashExtensions
    {
        public static string ToHexString(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        public static string EncodeText(string str)
        {
            return ToHexString(str.SafeToBytes());
        }
    }
}
