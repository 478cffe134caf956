/*
 * Caches hook wrappers per WinEventHookArguments value, so repeated Create calls with equal
 * arguments share one wrapper and the inner factory runs only on a cache miss.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;

    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache =
        new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments winEventHookArguments)
    {
        // Under concurrent misses GetOrAdd may call CreateWrapper more than once, but only one
        // result is kept and returned to every caller.
        return cache.GetOrAdd(winEventHookArguments, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments winEventHookArguments)
    {
        return factory.Create(winEventHookArguments);
    }
}
