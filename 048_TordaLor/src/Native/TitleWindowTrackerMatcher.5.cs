/*
 * Decides whether a window matches by passing its title to the injected string matcher.
 */
namespace TordaLor.Native
{
    internal sealed class TitleWindowTrackerMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher matcher;

        public TitleWindowTrackerMatcher(IStringMatcher matcher)
        {
            this.matcher = matcher;
        }

        public bool IsMatch(IWindowHandle window)
        {
            return matcher.IsMatch(window.Title);
        }
    }
}
