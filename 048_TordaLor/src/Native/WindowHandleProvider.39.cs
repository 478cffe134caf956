/*
 * Supplies window-tracking services: wrapping a raw native handle, matching a window by its title,
 * and reusing WinEvent hook wrappers. The caching factory hands out one stored wrapper per
 * argument value and builds new ones through an inner factory.
 */
using System;
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint handle)
    {
        // A fresh wrapper is built on every call, and nothing is cached.
        return new WindowHandle(handle);
    }
}

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher stringMatcher;

    public WindowTitleMatcher(IStringMatcher stringMatcher)
    {
        this.stringMatcher = stringMatcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        // The result depends only on the window's title at the time of the call.
        return stringMatcher.IsMatch(windowHandle.Title);
    }
}

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;

    /// <summary>
    /// Entries are never removed in this class, so each stored wrapper stays for the factory's
    /// lifetime.
    /// </summary>
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> batchedHooks = 
        new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }
        
    public IWinEventHookWrapper Create(WinEventHookArguments newHook)
    {
        // The inner factory runs through CreateDirect when no wrapper is stored for these
        // arguments; otherwise the stored one is returned.
        return batchedHooks.GetOrAdd(newHook, CreateDirect);
    }

    private IWinEventHookWrapper CreateDirect(WinEventHookArguments newHook)
    {
        return factory.Create(newHook);
    }
}
