/*
 * Matches windows by passing their title to the injected string matcher, so its matching rule
 * applies to titles.
 */
using TordaLor.Scaffolding;
namespace TordaLor.Native
{
    internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher matcher;
        public WindowTitleMatcher(IStringMatcher matcher)
        {
            this.matcher = matcher;
        }
        public bool IsMatch(IWindowHandle window)
        {
            return matcher.IsMatch(window.Title);
        }
    }
}
