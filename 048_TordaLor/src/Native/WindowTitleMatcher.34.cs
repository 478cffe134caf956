/*
 * Decides whether a window matches by passing its title to the injected string matcher and
 * returning that result unchanged.
 */
namespace TordaLor.Native;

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
