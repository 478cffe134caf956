/*
 * Matches a window by passing its Title to the injected string matcher, so the matching rule lives
 * entirely in that matcher.
 */
using PInvoke;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTitleMatcher(IStringMatcher stringMatcher)
    {
        titleMatcher = stringMatcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return titleMatcher.IsMatch(windowHandle.Title);
    }
}
