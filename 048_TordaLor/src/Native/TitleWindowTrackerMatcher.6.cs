/*
 * Decides whether a window matches by passing its title to the injected string matcher; no other
 * window property is checked.
 */
namespace TordaLor.Native;

internal sealed class TitleWindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public TitleWindowTrackerMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }
        
    public bool IsMatch(IWindowHandle window)
    {
        return titleMatcher.IsMatch(window.Title);
    }
}
