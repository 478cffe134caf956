/*
 * Caches hook wrappers per argument value, calling the wrapped factory only when those arguments
 * have no stored wrapper yet.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{ 
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cachedWrappers = new();

    public CachingHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Under concurrent misses GetOrAdd may call CreateWrapper more than once, but every caller
        // gets the single stored wrapper.
        return cachedWrappers.GetOrAdd(arguments, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments winhookarguments)
    {
        return factory.Create(winhookarguments);
    }
}
