/*
 * Decides whether a window matches by passing its title to the supplied string matcher.
 */
namespace TordaLor.Native
{
    internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher expectedTitleMatcher;

        public WindowTitleMatcher(IStringMatcher expectedTitleMatcher)
        {
            this.expectedTitleMatcher = expectedTitleMatcher;
        }

        public bool IsMatch(IWindowHandle candidatePattern)
        {
            // Only the title is read, so any other window property has no effect on the result.
            return expectedTitleMatcher.IsMatch(candidatePattern.Title);
        }
    }
}
