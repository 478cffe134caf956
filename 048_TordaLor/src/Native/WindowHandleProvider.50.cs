/*
 * Wraps raw native window handles in handle objects, checks a window by testing its title with an
 * injected string matcher, and builds event-hook wrappers through an inner factory, caching them
 * by their arguments.
 */
using System;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr nWindowHandle)
    {
        // Each call allocates a new wrapper, so two calls with the same handle give distinct
        // objects.
        return new WindowHandle(nWindowHandle);
    }
}

internal sealed class WindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTrackerMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle handle)
    {
        return titleMatcher.IsMatch(handle.Title);
    }
}

internal sealed class WinEventHookFactory : TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
    private readonly System.Collections.Concurrent.ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> wrappersByArguments = new();

    public WinEventHookFactory(TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> returnFactory)
    {
        wrapperFactory = returnFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // GetOrAdd keys on the arguments' equality; under concurrent calls CreateWrapper may run
        // more than once for one key, but only one result is stored and every caller receives that
        // one.
        return wrappersByArguments.GetOrAdd(arguments, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments arguments)
    {
        return wrapperFactory.Create(arguments);
    }
}
