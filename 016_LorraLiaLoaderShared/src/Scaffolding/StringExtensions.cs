namespace LorraLia.Loader.Shared.Scaffolding;

public static class StringExtensions
{
    /// <summary>
    /// True for null, empty or whitespace-only text.
    /// </summary>
    public static bool IsNullOrWhitespace(string value)
    {
        return string.IsNullOrWhiteSpace(value);
    }
}
