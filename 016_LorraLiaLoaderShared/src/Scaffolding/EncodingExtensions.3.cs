/*
 * Hex-encodes a byte array, or the UTF-8 bytes of a string, as uppercase digits with no
 * separators; null input gives null output.
 */
using System;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class EncodingExtensions
{
    public static string ToHexString(byte[] input)
    {
        if (input == null)
        {
            return null;
        }
        // BitConverter joins the byte pairs with dashes, e.g. {0x0A, 0xFF} gives "0A-FF", so
        // removing the dashes leaves "0AFF"; an empty array gives an empty string.
        var hex = BitConverter.ToString(input).Replace("-", string.Empty);
        return hex;
    }
    
    public static string ToHexStringFromText(string input)
    {
        if (input == null)
        {
            return null;
        }
        var hex = ToHexString(Encoding.UTF8.GetBytes(input));
        return hex;
    }
}
