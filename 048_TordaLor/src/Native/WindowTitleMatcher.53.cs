/*
 * Matches a window by passing its current title to the injected string matcher and returning that
 * matcher's verdict.
 */
namespace TordaLor.Native
{
    internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher matcher;

        public WindowTitleMatcher(IStringMatcher matcher)
        {
            this.matcher = matcher;
        }

        public bool IsMatch(IWindowHandle windowHandle)
        {
            return matcher.IsMatch(windowHandle.Title);
        }
    }
}
