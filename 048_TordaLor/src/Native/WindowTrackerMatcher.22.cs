/*
 * Decides whether a window matches by passing only its title to the injected string matcher; no
 * other window property is checked.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using PropertyBinder;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTrackerMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle hwnd)
    {
        return titleMatcher.IsMatch(hwnd.Title);
    }
}
