/*
 * Matches a window by passing its title to the injected string matcher.
 */
namespace TordaLor.Native
{
    using System.Reactive.Linq;
    
    internal sealed class TitleMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher stringMatcher;
        public TitleMatcher(IStringMatcher stringMatcher)
        {
            this.stringMatcher = stringMatcher;
        }
        public bool IsMatch(IWindowHandle handle)
        {
            return stringMatcher.IsMatch(handle.Title);
        }
    }
}
