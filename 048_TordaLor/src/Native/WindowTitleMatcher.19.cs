/*
 * Decides whether a window matches by passing its title to the injected string matcher, so all
 * matching rules live in that matcher.
 */
namespace TordaLor.Native
{
    internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher windowTitleMatcher;

        public WindowTitleMatcher(IStringMatcher windowTitleMatcher)
        {
            this.windowTitleMatcher = windowTitleMatcher;
        }

        public bool IsMatch(IWindowHandle window)
        {
            return windowTitleMatcher.IsMatch(window.Title);
        }
    }
}
