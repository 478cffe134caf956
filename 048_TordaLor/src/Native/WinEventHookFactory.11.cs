/*
 * Gives out one hook wrapper for each distinct argument set by caching the wrapped factory's
 * results in a thread-safe dictionary keyed by those arguments. Later equal requests reuse the
 * stored wrapper.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public WinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameters)
    {
        // When concurrent calls use equal keys, GetOrAdd may run InternalCreate more than once,
        // but only one result is stored and returned to all callers.
        return cache.GetOrAdd(parameters, InternalCreate);
    }

    private IWinEventHookWrapper InternalCreate(WinEventHookArguments parameters)
    {
        return factory.Create(parameters);
    }
}
