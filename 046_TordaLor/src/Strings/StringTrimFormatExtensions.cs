namespace TordaLor.Scaffolding;

public static class StringTrimFormatExtensions
{
    /// <summary>
    /// string.Format with the text as the format.
    /// </summary>
    public static string Format(this string format, params object[] args) => string.Format(format, args);

    /// <summary>
    /// Removes the given suffixes from the end, as long as one of them is there: "WaitNodeProperties"
    /// trimmed of "Properties" and "Node" gives "Wait".
    /// </summary>
    public static string TrimEnd(this string text, params string[] suffixes)
    {
        var trimmed = true;
        while (trimmed)
        {
            trimmed = false;
            foreach (var suffix in suffixes)
            {
                if (!string.IsNullOrEmpty(suffix) && text.EndsWith(suffix, StringComparison.Ordinal))
                {
                    text = text[..^suffix.Length];
                    trimmed = true;
                }
            }
        }

        return text;
    }
}
