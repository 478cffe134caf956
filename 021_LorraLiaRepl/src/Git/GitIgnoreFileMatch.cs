/*
 * Pairs a relative path with the gitignore file and base directory it was checked against, and
 * with the parsed pattern used to check it.
 */
using System.IO;
using DynamicData.Kernel;
using LibGit2Sharp;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Git;

public sealed partial record GitIgnoreFileMatch
{
    public FileInfo IgnoreFile { get; init; }

    public DirectoryInfo BaseDirectory { get; init; }

    public string RelativePath { get; init; }

    public GitIgnorePatternMatcher Pattern { get; init; }

    /// <summary>
    /// Recomputed on each read by running the pattern against RelativePath, so it follows whatever
    /// values were set at init.
    /// </summary>
    public bool IsIgnored => Pattern.IsIgnored(RelativePath);

    public override string ToString() =>
        $"pattern: {Pattern}, ignored: {IsIgnored}";

    /// <summary>
    /// Lets a match be unpacked positionally into its four init values.
    /// </summary>
    public void Deconstruct(out FileInfo IgnoreFile, out DirectoryInfo BaseDirectory, out string RelativePath, out GitIgnorePatternMatcher Pattern)
    {
        IgnoreFile = this.IgnoreFile;
        BaseDirectory = this.BaseDirectory;
        RelativePath = this.RelativePath;
        Pattern = this.Pattern;
    }
}
