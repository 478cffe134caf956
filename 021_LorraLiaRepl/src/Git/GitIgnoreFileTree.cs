/*
 * Gathers every ignore file under a root directory and finds which of them, and which pattern,
 * matches a path. Reload rebuilds the map from full ignore-file path to loaded GitIgnore, so
 * queries made before it see an empty map. Each query makes the path relative to each ignore
 * file's directory and asks that file's GitIgnore for its newest matching pattern. Hits are
 * yielded from the shallowest file to the deepest, and callers take the first or the last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Git;

public sealed partial class GitIgnoreFileTree
{
    /// <summary>
    /// Compared without case, so an ignore file enumerated again under the same path replaces its
    /// entry instead of adding a second one.
    /// </summary>
    private readonly Dictionary<string, GitIgnore> ignoreFiles = new(StringComparer.OrdinalIgnoreCase);
    private IReadOnlyList<string> rootPatterns = Array.Empty<string>();

    public string IgnoreFileName => GitIgnoreFiles.First();

    public int Count => ignoreFiles.Values.Sum(x => x.Count);

    public int FileCount => ignoreFiles.Count;

    public IReadOnlyList<string> RootPatterns => rootPatterns;

    public DirectoryInfo RootDirectory => new(Root.Path);

    public FileInfo RootIgnoreFile => new(Path.Combine(RootDirectory.FullName, IgnoreFileName));

    public void Reload()
    {
        ignoreFiles.Clear();
        rootPatterns = Array.Empty<string>();

        var rootDirectory = RootDirectory;
        if (!rootDirectory.Exists)
        {
            return;
        }

        var enumerationOptions = new EnumerationOptions { RecurseSubdirectories = true };
        foreach (var ignoreFileName in GitIgnoreFiles)
        {
            // A file found by more than one name in GitIgnoreFiles keeps the load made under the
            // last name.
            foreach (var ignoreFile in rootDirectory.EnumerateFiles(ignoreFileName, enumerationOptions))
            {
                ignoreFiles[ignoreFile.FullName] = GitIgnore.Load(ignoreFile);
            }
        }

        var rootIgnoreFile = RootIgnoreFile;
        if (rootIgnoreFile.Exists)
        {
            // Uses the same filter as GitIgnore.AddPattern and reads only the file named
            // IgnoreFileName directly in the root.
            rootPatterns = File.ReadAllLines(rootIgnoreFile.FullName)
                .Where(x => !string.IsNullOrWhiteSpace(x) && !x.StartsWith('#'))
                .ToArray();
        }
    }

    public bool IsIgnored(string filePath)
    {
        return IsIgnored(filePath, false);
    }

    public bool IsIgnored(string filePath, bool isDirectory)
    {
        // The last match comes from the deepest ignore file, so the closest file decides, in line
        // with gitignore nesting; a negated pattern there keeps the path.
        return TryGetLastMatch(filePath, isDirectory, out var match) && !match.Pattern.IsNegated;
    }

    public bool IsIgnored(FileSystemInfo file) => file.Attributes.HasFlag(FileAttributes.Directory) ? IsIgnored(file.FullName, true) : IsIgnored(file.FullName);

    public bool TryGetPattern(string filePath, out GitIgnorePatternMatcher patternMatcher)
    {
        // Stops at the first hit, which comes from the shallowest ignore file that matches.
        foreach (var (_, matcher) in EnumerateMatches(filePath, false))
        {
            patternMatcher = matcher;
            return true;
        }

        patternMatcher = default;
        return false;
    }

    public bool TryGetPattern(FileSystemInfo file, out GitIgnorePatternMatcher patternMatcher) => TryGetPattern(file.FullName, out patternMatcher);

    public bool TryGetMatch(string filePath, out GitIgnoreFileMatch match)
    {
        return TryGetMatch(filePath, false, out match);
    }

    public bool TryGetMatch(string filePath, bool isDirectory, out GitIgnoreFileMatch match)
    {
        foreach (var (ignoreFile, matcher) in EnumerateMatches(filePath, isDirectory))
        {
            match = new GitIgnoreFileMatch(ignoreFile, matcher);
            return true;
        }

        match = default;
        return false;
    }

    public bool TryGetLastMatch(string filePath, out GitIgnoreFileMatch match)
    {
        return TryGetLastMatch(filePath, false, out match);
    }

    public bool TryGetLastMatch(string filePath, bool isDirectory, out GitIgnoreFileMatch match)
    {
        var found = false;
        match = default;
        // Runs the enumeration to its end and keeps only the final hit, so every ignore file above
        // the path is checked.
        foreach (var (ignoreFile, matcher) in EnumerateMatches(filePath, isDirectory))
        {
            match = new GitIgnoreFileMatch(ignoreFile, matcher);
            found = true;
        }

        return found;
    }

    public bool TryGetMatch(FileSystemInfo file, out GitIgnoreFileMatch match) => TryGetMatch(file.FullName, file.Attributes.HasFlag(FileAttributes.Directory), out match);

    private IEnumerable<(FileInfo IgnoreFile, GitIgnorePatternMatcher PatternMatcher)> EnumerateMatches(string filePath, bool isDirectory)
    {
        var fullPath = Path.GetFullPath(filePath);
        // Shorter full paths sort first, so a parent's ignore file precedes a nested one: for
        // files named f, /r/f (4 characters) comes before /r/src/f (8). ToArray fixes that order
        // before the first yield.
        foreach (var (ignoreFilePath, gitIgnore) in ignoreFiles.OrderBy(x => x.Key.Length).ToArray())
        {
            var directory = Path.GetDirectoryName(ignoreFilePath);
            if (string.IsNullOrEmpty(directory))
            {
                continue;
            }

            var relativePath = Path.GetRelativePath(directory, fullPath);
            // Skips ignore files that do not cover the path: "." means the path is that file's own
            // directory, a leading ".." means it lies outside it, and a rooted result means no
            // relative path exists, as across drives.
            if (relativePath == "." || relativePath.StartsWith("..") || Path.IsPathRooted(relativePath))
            {
                continue;
            }

            // Patterns see forward-slash relative paths: /r/src/bin/a.dll under /r/src/f becomes
            // bin/a.dll. A directory gets a trailing slash, bin/, so it is told apart from a file
            // of the same name.
            relativePath = relativePath.Replace(Path.DirectorySeparatorChar, '/');
            if (isDirectory)
            {
                relativePath += "/";
            }

            if (gitIgnore.TryGetPattern(relativePath, out var patternMatcher))
            {
                yield return (new FileInfo(ignoreFilePath), patternMatcher);
            }
        }
    }
}
