/*
 * Helpers Base64-encode bytes and normalise text to LF line endings with exactly one trailing
 * newline.
 */
using System;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class TextEncodingExtensions
{
    public static string EncodeBytes(byte[] bytes)
    {
        return Convert.ToBase64String(bytes);
    }

    public static string NormalizeText(string text)
    {
        // Example: "a\r\nb  \r\n\r\n" becomes "a\nb  \n\n", trims to "a\nb", then gets "\n"
        // appended; empty input yields "\n".
        var tmp1 = text.Replace("\r\n", "\n").Trim() + "\n";
        return tmp1;
    }
}
