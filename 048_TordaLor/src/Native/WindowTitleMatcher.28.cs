/*
 * Decides whether a tracked window matches by passing its title to the injected string matcher,
 * which holds the actual matching rule.
 */
namespace TordaLor.Native
{
    internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher titleMatcher;

        public WindowTitleMatcher(
            IStringMatcher titleMatcher)
        {
            this.titleMatcher = titleMatcher;
        }

        public bool IsMatch(IWindowHandle window)
        {
            return titleMatcher.IsMatch(window.Title);
        }
    }
}
