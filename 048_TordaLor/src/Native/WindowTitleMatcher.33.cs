/*
 * Matches a window by handing its title to an injected string matcher and ignores every other
 * window property.
 */
namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher matcher;

    public WindowTitleMatcher(IStringMatcher matcher)
    {
        this.matcher = matcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return matcher.IsMatch(windowHandle.Title);
    }
}
