/*
 * Returns one wrapper per distinct argument value, built by the inner factory on first request and
 * reused afterwards.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookWrapperFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;

    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache =
        new();

    public CachingWinEventHookWrapperFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Concurrent first calls may run the inner factory more than once, but only one result is
        // stored and returned to every caller.
        return cache.GetOrAdd(arguments, static (key, inner) => inner.Create(key), factory);
    }
}
