/*
 * Supplies small default implementations: wrapping a raw window handle, matching a window by its
 * title through an injected string matcher, and a factory that reuses one hook wrapper per
 * distinct argument set.
 */
using System;
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr hwnd)
    {
        return new WindowHandle(hwnd);
    }
}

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

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    /// <summary>
    /// Keyed by argument value, so equal WinEventHookArguments share one wrapper; this class never
    /// removes entries.
    /// </summary>
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments data)
    {
        // Under concurrent calls the inner factory may run more than once for one key, but only
        // one stored result is returned to every caller.
        return cache.GetOrAdd(data, x => factory.Create(x));
    }
}
