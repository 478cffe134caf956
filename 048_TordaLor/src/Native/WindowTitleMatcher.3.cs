/*
 * Decides whether a tracked window matches by handing its title to the supplied string matcher,
 * which holds the actual rule.
 */
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTitleMatcher(IStringMatcher title)
    {
        titleMatcher = title;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return titleMatcher.IsMatch(windowHandle.Title);
    }
}
