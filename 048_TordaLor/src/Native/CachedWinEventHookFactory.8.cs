/*
 * Wraps another hook factory so that requests with equal WinEventHookArguments share one wrapper
 * instead of building a new one each time.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments key)
    {
        // Key equality decides sharing, and a cached wrapper is kept for the life of this factory.
        return cache.GetOrAdd(key, factory.Create);
    }
}
