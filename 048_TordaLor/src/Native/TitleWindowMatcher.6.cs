/*
 * Decides whether a window should be tracked by passing its title to an injected string matcher
 * and returning that result unchanged.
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

        public bool IsMatch(IWindowHandle x)
        {
            return titleMatcher.IsMatch(x.Title);
        }
    }
}
