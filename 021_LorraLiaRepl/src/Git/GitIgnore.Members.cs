using System.IO;
using Microsoft.Extensions.FileSystemGlobbing;

namespace LorraLia.Repl.Git;

public sealed partial class GitIgnorePatternMatcher
{
    /// <summary>
    /// Patterns starting with one of these are not taken.
    /// </summary>
    private static readonly string[] PatternPrefixes = Array.Empty<string>();

    private readonly Matcher wilcard;

    /// <summary>
    /// Matcher for one line of an ignore file as written (with its "!" and "/" markers).
    /// </summary>
    public GitIgnorePatternMatcher(string pattern)
    {
        var parsed = FromPattern(pattern);
        Pattern = parsed.Pattern;
        IsNegated = parsed.IsNegated;
        wilcard = parsed.wilcard;
    }

    /// <summary>
    /// A pattern without a slash in it matches at any depth; one ending in a slash matches a directory and what is in it.
    /// </summary>
    private GitIgnorePatternMatcher(string pattern, bool isNegated)
    {
        Pattern = pattern;
        IsNegated = isNegated;
        wilcard = new Matcher(StringComparison.OrdinalIgnoreCase);
        var body = pattern.TrimEnd('/');
        var anyDepth = !body.Contains('/');
        var glob = anyDepth ? "**/" + body : body;
        wilcard.AddInclude(glob);
        wilcard.AddInclude(glob + "/**");
    }
}

public sealed partial record GitIgnoreFileMatch
{
    public GitIgnoreFileMatch(FileInfo ignoreFile, GitIgnorePatternMatcher pattern)
    {
        IgnoreFile = ignoreFile;
        BaseDirectory = ignoreFile.Directory;
        Pattern = pattern;
    }
}

public sealed partial class GitIgnoreFileTree
{
    /// <summary>
    /// Names of ignore files; the first one is the file at the root.
    /// </summary>
    private static readonly IReadOnlyList<string> GitIgnoreFiles = new[] { ".gitignore" };

    public GitIgnoreFileTree(DirectoryInfo rootDirectory)
    {
        Root = new RootLocation(rootDirectory.FullName);
    }

    private RootLocation Root { get; }

    private sealed record RootLocation(string Path);
}
