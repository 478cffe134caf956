// Stand-in for Squirrel's release entry (the framework is not served here): one line of a release list
// (RELEASES), "<SHA1 of the package> <package file name> <size in bytes>", the version read from the file name
// ("<name>-<version>[-full].nupkg").
using System.Text.RegularExpressions;

namespace Squirrel;

public sealed class ReleaseEntry
{
    private static readonly Regex VersionInName = new(@"-(\d+(\.\d+)*[^\\/]*?)(-full)?\.nupkg$", RegexOptions.IgnoreCase);

    private ReleaseEntry(string sha1, string filename, long filesize, SemanticVersion version)
    {
        SHA1 = sha1;
        Filename = filename;
        Filesize = filesize;
        Version = version;
    }

    public string SHA1 { get; }

    public string Filename { get; }

    public long Filesize { get; }

    public SemanticVersion Version { get; }

    /// <summary>
    /// The entries of a release list; blank lines are skipped, a line of another shape throws FormatException.
    /// </summary>
    public static IReadOnlyList<ReleaseEntry> ParseReleaseFile(string text)
    {
        return text.Split('\n')
            .Select(x => x.Trim())
            .Where(x => x.Length > 0)
            .Select(Parse)
            .ToArray();
    }

    private static ReleaseEntry Parse(string line)
    {
        var parts = line.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
        var version = parts.Length == 3 ? VersionInName.Match(parts[1]) : Match.Empty;
        if (!version.Success || !long.TryParse(parts[2], out var size))
        {
            throw new FormatException($"Not a release entry: {line}");
        }

        return new ReleaseEntry(parts[0], parts[1], size, SemanticVersion.Parse(version.Groups[1].Value));
    }

    public override string ToString() => $"{Filename} ({Version})";
}
