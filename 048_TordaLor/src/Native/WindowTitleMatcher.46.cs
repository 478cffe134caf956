/*
 * Decides whether a window matches by passing its title to the supplied string matcher and
 * returning that matcher's answer unchanged.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTitleMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle window)
    {
        return titleMatcher.IsMatch(window.Title);
    }
}
