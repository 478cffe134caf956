namespace TordaLor.Strings;

public static class StringFallbackExtensions
{
    /// <summary>
    /// The text itself, or the fallback when the text is null or empty.
    /// </summary>
    public static string IfNullOrEmpty(this string text, string fallback) => string.IsNullOrEmpty(text) ? fallback : text;
}
