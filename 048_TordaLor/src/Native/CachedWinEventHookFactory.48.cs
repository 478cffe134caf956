/*
 * Wraps another hook factory so each distinct argument set gets one shared hook wrapper, built on
 * first request and then returned from a thread-safe dictionary for every later request.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> impl;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cachedHooks = new();
    
    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> impl)
    {
        this.impl = impl;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments key)
    {
        // Under concurrent first requests for the same key, GetOrAdd may call impl.Create more
        // than once, but only one result is stored and returned to every caller.
        return cachedHooks.GetOrAdd(key, impl.Create);
    }
}
