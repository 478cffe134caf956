/*
 * Decides whether a tracked window matches by passing its title to an injected string matcher and
 * returning that verdict unchanged.
 */
namespace TordaLor.Native
{
    internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher titleStringMatcher;

        public WindowTitleMatcher(IStringMatcher titleStringMatcher)
        {
            this.titleStringMatcher = titleStringMatcher;
        }

        public bool IsMatch(IWindowHandle handle)
        {
            return titleStringMatcher.IsMatch(handle.Title);
        }
    }
}
