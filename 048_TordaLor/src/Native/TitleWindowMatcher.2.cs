/*
 * Matches a window by passing only its title to the injected string matcher, so the matcher alone
 * decides the outcome.
 */
namespace TordaLor.Native
{
    internal sealed class TitleWindowMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher titleMatcher;

        public TitleWindowMatcher(IStringMatcher titleMatcher)
        {
            this.titleMatcher = titleMatcher;
        }

        public bool IsMatch(IWindowHandle window)
        {
            return titleMatcher.IsMatch(window.Title);
        }
    }
}
