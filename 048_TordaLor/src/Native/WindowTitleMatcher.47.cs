/*
 * Decides whether a tracked window matches by passing its title to the injected string matcher, so
 * the whole match rule lives in that matcher.
 */
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher stringMatcher;

    public WindowTitleMatcher(IStringMatcher stringMatcher)
    {
        this.stringMatcher = stringMatcher;
    }

    public bool IsMatch(IWindowHandle handle)
    {
        return stringMatcher.IsMatch(handle.Title);
    }
}
