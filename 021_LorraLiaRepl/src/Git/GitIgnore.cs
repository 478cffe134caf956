/*
 * Holds the patterns of one ignore file and decides whether a path is ignored by them. LoadFrom
 * and AddPattern drop blank and '#' lines and turn each kept line into a matcher. TryGetPattern
 * scans those matchers newest first, so the last matching line decides. IsIgnored then rejects a
 * match whose pattern is negated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LorraLia.Repl.Git;

public sealed class GitIgnore
{
    public static readonly IReadOnlyList<string> DefaultFilesToIgnore = new[]
    {
        ".idea/",
        "bld/",
        "[Bb]in/",
        "[Oo]bj/",
        "[Gg]enerated/",
        "[Oo]ut/",
        "packages/",
        "build/",
        "*.suo",
        "*.user",
        "*.xml"
    };

    /// <summary>
    /// Kept parallel to patternMatchers: AddPattern and Clear always change both, so entry i here
    /// is the source text of matcher i, and SaveTo writes back exactly the kept lines.
    /// </summary>
    private readonly List<string> patterns = new();
    private readonly List<GitIgnorePatternMatcher> patternMatchers = new();

    public int Count => patterns.Count;

    public void SaveTo(FileInfo gitIgnoreFile)
    {
        File.WriteAllLines(gitIgnoreFile.FullName, patterns);
    }

    public static GitIgnore Load(FileInfo gitIgnoreFile) => new GitIgnore().LoadFrom(gitIgnoreFile);

    public GitIgnore LoadFrom(FileInfo gitIgnoreFile)
    {
        // Clearing first means a missing file leaves this instance empty rather than keeping
        // earlier patterns.
        Clear();
        if (!gitIgnoreFile.Exists)
        {
            return this;
        }

        return AddPatterns(File.ReadAllLines(gitIgnoreFile.FullName));
    }

    public GitIgnore Clear()
    {
        patterns.Clear();
        patternMatchers.Clear();
        return this;
    }

    public GitIgnore AddPatterns(IEnumerable<string> patterns) => patterns.Aggregate(this, (acc, c) => acc.AddPattern(c));

    public GitIgnore AddPattern(string pattern)
    {
        if (string.IsNullOrWhiteSpace(pattern) || pattern.StartsWith('#'))
        {
            return this;
        }

        patterns.Add(pattern);
        patternMatchers.Add(new GitIgnorePatternMatcher(pattern));
        return this;
    }

    public bool TryGetPattern(string filePath, out GitIgnorePatternMatcher patternMatcher)
    {
        for (var i = patternMatchers.Count - 1; i >= 0; i--)
        {
            if (patternMatchers[i].IsMatch(filePath))
            {
                patternMatcher = patternMatchers[i];
                return true;
            }
        }

        patternMatcher = default;
        return false;
    }

    public bool IsIgnored(string filePath)
    {
        return TryGetPattern(filePath, out var patternMatcher) && !patternMatcher.IsNegated;
    }

    public bool IsIgnored(FileSystemInfo file) => IsIgnored(file.FullName);
}
