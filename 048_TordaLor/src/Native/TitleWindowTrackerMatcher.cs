/*
 * Matches a tracked window solely by passing its title to an injected string matcher.
 */
namespace TordaLor.Native;

internal sealed class TitleWindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public TitleWindowTrackerMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle wnd)
    {
        return titleMatcher.IsMatch(wnd.Title);
    }
}
