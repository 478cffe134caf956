/*
 * Decides whether a tracked window matches by passing its Title to the injected string matcher, so
 * all matching rules live there.
 */
namespace TordaLor.Native 
{
    internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher titleMatcher;

        public WindowTitleMatcher(IStringMatcher titleMatcher)
        {
            this.titleMatcher = titleMatcher;
        }

        public bool IsMatch(IWindowHandle window)
        {
            return titleMatcher.IsMatch(window.Title);
        }
    }
}
