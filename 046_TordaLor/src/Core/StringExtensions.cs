using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TordaLor;

public static class StringExtensions
{
    /// <summary>
    /// Lower-case letters and digits, e.g. as an alphabet for generated ids.
    /// </summary>
    public const string AlphaNumeric = "abcdefghijklmnopqrstuvwxyz0123456789";

    public static bool IsNullOrWhitespace(string text) => string.IsNullOrWhiteSpace(text);

    public static string NullIfEmpty(this string text) => string.IsNullOrEmpty(text) ? null : text;

    /// <summary>
    /// string.Format with the invariant culture.
    /// </summary>
    public static string FormatInvariant(string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

    /// <summary>
    /// Parts of the text between separators; null text gives no parts.
    /// </summary>
    public static string[] SplitSafe(this string text, char separator) => text == null ? Array.Empty<string>() : text.Split(separator);

    /// <summary>
    /// Parts of the text between separators, trimmed, without empty parts.
    /// </summary>
    public static string[] SplitTrim(this string text, string separator) => (text ?? string.Empty).Split(separator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    public static string[] SplitTrim(this string text, char separator) => (text ?? string.Empty).Split(separator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    /// <summary>
    /// Items joined with commas.
    /// </summary>
    public static string ToCsv(this IEnumerable<string> items) => string.Join(",", items);

    public static string Enquote(this string text) => $"\"{text}\"";

    /// <summary>
    /// Text without one pair of surrounding double quotes; other text is returned as is.
    /// </summary>
    public static string Unquote(this string text)
    {
        return text is { Length: >= 2 } && text[0] == '"' && text[^1] == '"' ? text[1..^1] : text;
    }
}
