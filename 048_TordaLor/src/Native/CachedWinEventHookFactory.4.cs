/*
 * Caches hook wrappers from an inner factory so that equal WinEventHookArguments share one
 * wrapper, which is built on the first request.
 */
using TordaLor.Prism;
using System.Collections.Concurrent;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameter)
    {
        // If two threads ask for the same new key at once, GetOrAdd may call CreateWrapper more
        // than once, but every caller gets the one wrapper that was stored.
        return cache.GetOrAdd(parameter, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments parameter)
    {
        return hookFactory.Create(parameter);
    }
}
