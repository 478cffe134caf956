/*
 * Decides whether a window matches by passing its title to the injected string matcher, so that
 * matcher holds all the matching rules.
 */
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.UI;
using WindowHook.Win32;

namespace TordaLor.Native;

sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTitleMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle hwnd)
    {
        return titleMatcher.IsMatch(hwnd.Title);
    }
}
