/*
 * Matches a window by passing only its Title to the injected string matcher and returning that
 * matcher's result.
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

        public bool IsMatch(IWindowHandle windowHandle)
        {
            return titleMatcher.IsMatch(windowHandle.Title);
        }
    }
}
