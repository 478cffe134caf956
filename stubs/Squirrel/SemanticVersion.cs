// Stand-in for Squirrel's semantic version (the framework is not served here): a version such as
// "1.2.3" or "1.2.3-beta.1+build", with its numeric part as a System.Version.
namespace Squirrel;

public sealed class SemanticVersion
{
    private readonly string text;

    private SemanticVersion(string text, Version version)
    {
        this.text = text;
        Version = version;
    }

    /// <summary>
    /// The numeric part, e.g. 1.2.3 for "1.2.3-beta".
    /// </summary>
    public Version Version { get; }

    /// <summary>
    /// Throws FormatException for text that does not start with a version of one to four numbers.
    /// </summary>
    internal static SemanticVersion Parse(string text)
    {
        var numbers = text.Trim().Split('+', '-')[0];
        // System.Version needs at least major.minor.
        return new SemanticVersion(text, Version.Parse(numbers.Contains('.') ? numbers : numbers + ".0"));
    }

    public override string ToString() => text;
}
