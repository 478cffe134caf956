/*
 * Gives window-related helpers: one wraps a raw window handle in a GuiControllable, one matches
 * windows by their title, and one caches WinEventHook wrappers so that arguments comparing equal
 * share one wrapper.
 */
using System;
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handle)
    {
        // Each call builds a new wrapper, so two calls with the same handle return distinct
        // objects.
        return new GuiControllable(handle);
    }
}

sealed class WindowTitleMatcher : IWindowTrackerMatcher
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
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
    {
        this.wrapperFactory = wrapperFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameter)
    {
        // With concurrent calls for the same arguments, CreateNew may run more than once, but only
        // one wrapper is stored and returned to every caller.
        return cache.GetOrAdd(parameter, CreateNew);
    }

    private IWinEventHookWrapper CreateNew(WinEventHookArguments parameter)
    {
        return wrapperFactory.Create(parameter);
    }
}
