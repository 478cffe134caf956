/*
 * Matches a window by passing its title to a supplied string matcher, so the window matches
 * exactly when its title does.
 */
namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{ 
    private readonly IStringMatcher windowTitleMatcher;

    public WindowTitleMatcher(IStringMatcher windowTitleMatcher)
    {
        this.windowTitleMatcher = windowTitleMatcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowTitleMatcher.IsMatch(windowHandle.Title);
    }
}
