/*
 * Parses single gitignore lines into matchers and tests paths against them. TryParseMatcher
 * rejects blank lines and lines with a listed prefix. It then strips a leading '!' and a leading
 * '/' and drops '#' lines. FromPattern and PrepareMatchers are built on top of it.
 */
using Microsoft.Extensions.FileSystemGlobbing;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Git;

public sealed partial class GitIgnorePatternMatcher
{
    public string Pattern { get; }

    public bool IsNegated { get; }

    /// <summary>
    /// Overloads without a log create a fresh FluentLogger for each call.
    /// </summary>
    public static IEnumerable<GitIgnorePatternMatcher> PrepareMatchers(IEnumerable<string> patterns) => PrepareMatchers(new FluentLogger(), patterns);

    public static IEnumerable<GitIgnorePatternMatcher> PrepareMatchers(
        IFluentLog log,
        IEnumerable<string> patterns
    )
    {
        return patterns.Select<string, GitIgnorePatternMatcher>(pattern =>
            {
                // A line that fails to parse maps to null here, and WhereNotNull then removes it
                // from the result.
                return TryParseMatcher(log, pattern, out var parsed) ? parsed : null;
            })
            .WhereNotNull();
    }

    public static bool TryParseMatcher(string pattern, out GitIgnorePatternMatcher matcher) => TryParseMatcher(new FluentLogger(), pattern, out matcher);
    
    public static bool TryParseMatcher(
        IFluentLog log,
        string pattern,
        out GitIgnorePatternMatcher matcher
    )
    {
        // The suffix is attached before any check, so every message below carries the original
        // pattern text.
        log = log.WithSuffix($"Pattern '{pattern}'");
        // This rejects null, empty and whitespace lines, which also keeps the pattern[0] read
        // below in range.
        if (string.IsNullOrWhiteSpace(pattern))
        {
            log.Info($"Pattern '{pattern}' is empty, skipped");
            matcher = default;
            return false;
        }

        foreach (var prefix in PatternPrefixes)
        {
            if (pattern.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                log.Info($"Pattern '{pattern}' is excluded because it starts with '{prefix}'");
                matcher = default;
                return false;
            }
        }

        const char negateSymbol = '!';
        var isNegated = pattern[0] == negateSymbol;

        if (isNegated)
        {
            // For example, "!/bin" becomes "/bin" here and then "bin" below, with IsNegated set to
            // true.
            pattern = pattern[1..];
        }

        const char fromRootSymbol = '/';
        if (pattern.StartsWith(fromRootSymbol))
        {
            pattern = pattern[1..];
        }

        const char skipSymbol = '#';
        // The check runs after both strips, so "#x" and "!#x" are both rejected.
        if (pattern.StartsWith(skipSymbol))
        {
            log.Info($"Pattern '{pattern}' should be skipped");
            matcher = default;
            return false;
        }

        matcher = new GitIgnorePatternMatcher(pattern, isNegated);
        return true;
    }

    public static GitIgnorePatternMatcher FromPattern(string pattern)
    {
        if (!TryParseMatcher(pattern, out var matcher))
        {
            // Throws for any line TryParseMatcher refuses, such as a blank line or a prefixed one.
            throw new ArgumentException($"Unknown pattern '{pattern}'");
        }

        return matcher;
    }

    public bool IsMatch(string filePath) => wilcard.Match(filePath).HasMatches;

    /// <summary>
    /// XOR with IsNegated: a path that matches a plain pattern is ignored, while a path that
    /// matches a negated pattern is not.
    /// </summary>
    public bool IsIgnored(string filePath) => wilcard.Match(filePath).HasMatches ^ IsNegated;

    public override string ToString() => $"pattern: {Pattern}, isNegated: {IsNegated}";
}
