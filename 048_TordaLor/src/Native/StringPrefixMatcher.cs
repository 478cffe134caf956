namespace TordaLor.Native;

/// <summary>
/// Matches strings (window titles) that start with the prefix, case-sensitively; null matches nothing.
/// </summary>
public sealed class StringPrefixMatcher : IStringMatcher
{
    private readonly string prefix;

    public StringPrefixMatcher(string prefix)
    {
        this.prefix = prefix;
    }

    public bool IsMatch(string value)
    {
        return value != null && value.StartsWith(prefix, StringComparison.Ordinal);
    }
}
