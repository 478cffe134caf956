/*
 * Wraps window handles, matches windows by title, and caches event hooks.
 * CachedWinEventHookFactory builds a hook through the inner factory only the first time it sees a
 * given argument set, then returns that same hook for equal arguments.
 */
using System;
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr hwnd)
    {
        // A new wrapper is created on every call; handles are not cached here.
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

    public bool IsMatch(IWindowHandle window)
    {
        return titleMatcher.IsMatch(window.Title);
    }
}

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new();
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Under concurrent first requests for equal arguments, CreateHook may run more than once,
        // but only one result is stored and returned to every caller.
        return hooksByArguments.GetOrAdd(arguments, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
    {
        return hookFactory.Create(arguments);
    }
}
