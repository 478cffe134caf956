/*
 * Declares a sealed class with no members, so it has no behaviour.
 */
using TordaLor.Logging;

namespace LorraLia.Shared.Git
{
    public sealed class GitIgnorePatternMatcher
    {
    }
}
