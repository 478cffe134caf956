/*
 * Decides whether a window matches by passing only its title to the injected string matcher. That
 * matcher alone decides the outcome.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using WindowsHook;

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
