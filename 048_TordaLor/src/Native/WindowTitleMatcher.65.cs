/*
 * Matches a window by handing its title to an injected string matcher, which alone decides the
 * result.
 */
using TordaLor.Native;

namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTitleMatcher(IStringMatcher matcher)
    {
        titleMatcher = matcher;
    }

    public bool IsMatch(IWindowHandle window)
    {
        return titleMatcher.IsMatch(window.Title);
    }
}
