/*
 * Hands out one shared hook wrapper per distinct arguments value, creating it through the wrapped
 * factory on first request and returning the cached instance afterwards.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache;
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
        cache = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // With concurrent first requests for equal arguments, the factory may run more than once,
        // but one stored wrapper reaches all callers.
        return cache.GetOrAdd(arguments, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments arguments)
    {
        return factory.Create(arguments);
    }
}
