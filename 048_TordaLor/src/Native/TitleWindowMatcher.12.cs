/*
 * Decides whether a window matches by passing its title to the injected string matcher.
 */
namespace TordaLor.Native;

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
