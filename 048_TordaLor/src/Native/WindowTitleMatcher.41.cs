/*
 * Decides whether a window matches by passing its title to the injected string matcher and
 * returning that result unchanged.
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

        public bool IsMatch(IWindowHandle handle)
        {
            return windowTitleMatcher.IsMatch(handle.Title);
        }
    }
}
