/*
 * Decides whether a window matches by passing its title to the injected string matcher.
 */
using PInvoke;

namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTitleMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return titleMatcher.IsMatch(windowHandle.Title);
    }
}
