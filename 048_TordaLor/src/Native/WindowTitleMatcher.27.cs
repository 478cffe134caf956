/*
 * Decides whether a window matches by passing only its title to the supplied string matcher.
 */
namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher windowTitleMatcher;

    public WindowTitleMatcher(IStringMatcher windowTitleMatcher)
    {
        this.windowTitleMatcher = windowTitleMatcher;
    }

    public bool IsMatch(IWindowHandle window)
    {
        return windowTitleMatcher.IsMatch(window.Title);
    }
}
