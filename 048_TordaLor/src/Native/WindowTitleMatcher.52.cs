/*
 * Matches a window by passing its title to an injected string matcher.
 */
using System.Runtime.CompilerServices;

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
        // The title is read from the handle at each call, so later title changes affect the
        // result.
        return windowTitleMatcher.IsMatch(windowHandle.Title);
    }
}
