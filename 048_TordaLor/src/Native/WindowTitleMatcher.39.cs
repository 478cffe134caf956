/*
 * Matches a window by passing its title to the injected string matcher, which alone decides the
 * result.
 */
namespace TordaLor.Native
{
    internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher stringMatcher;

        public WindowTitleMatcher(IStringMatcher stringMatcher)
        {
            this.stringMatcher = stringMatcher;
        }

        public bool IsMatch(IWindowHandle window)
        {
            return stringMatcher.IsMatch(window.Title);
        }
    }
}
