/*
 * Decides whether a window is tracked by testing only its title against the supplied string
 * matcher.
 */
using System.Runtime.CompilerServices;

namespace TordaLor.Native;

internal sealed class WindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTrackerMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle handle)
    {
        return titleMatcher.IsMatch(handle.Title);
    }
}
