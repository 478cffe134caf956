/*
 * Decides whether a window matches by passing only its title to the injected string matcher;
 * nothing else about the window is checked.
 */
using System.Reactive.Concurrency;
using PInvoke;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher stringMatcher;

    public WindowTrackerMatcher(IStringMatcher stringMatcher)
    {
        this.stringMatcher = stringMatcher;
    }

    public bool IsMatch(IWindowHandle window)
    {
        return stringMatcher.IsMatch(window.Title);
    }
}
