/*
 * Decides whether a window matches by passing its title to the injected string matcher; no other
 * window property is checked.
 */
namespace TordaLor.Native
{
    internal sealed class WindowTrackerMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher titleMatcher;

        public WindowTrackerMatcher(IStringMatcher titleMatcher)
        {
            this.titleMatcher = titleMatcher;
        }

        public bool IsMatch(IWindowHandle windowHandle)
        {
            return titleMatcher.IsMatch(windowHandle.Title);
        }
    }
}
