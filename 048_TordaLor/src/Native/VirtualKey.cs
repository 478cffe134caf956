/*
 * Adapts window handles for tracking: raw handles are wrapped as window objects, a matcher accepts
 * a window when its title passes a string matcher, and a factory reuses one hook wrapper per
 * distinct argument value.
 */
using System;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.StringMatching;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr nextWindow)
    {
        // Each call creates a new wrapper, so two calls with the same handle give two separate
        // objects.
        return new WindowHandle(nextWindow);
    }
}

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleRegex;

    public WindowTitleMatcher([NotNull] IStringMatcher titleRegex)
    {
        this.titleRegex = titleRegex;
    }

    public bool IsMatch(IWindowHandle item)
    {
        return titleRegex.IsMatch(item.Title);
    }
}

internal sealed class CachedWinEventHookFactory : global::TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly System.Collections.Concurrent.ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();
    private readonly TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public CachedWinEventHookFactory(TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameter)
    {
        // Reuse depends on how WinEventHookArguments defines equality. Under concurrent calls the
        // inner factory may run more than once for one key, but only one result is stored and
        // returned.
        return cache.GetOrAdd(parameter, x => winEventHookFactory.Create(x));
    }
}
