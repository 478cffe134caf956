/*
 * Wraps an inner hook factory so that requests with equal arguments share one hook wrapper,
 * created on first request and then kept in a thread-safe dictionary.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public CachingWinEventHookFactory(
        IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arg)
    {
        // On concurrent first requests for one key, GetOrAdd may run the inner factory more than
        // once, yet stores and returns only one result.
        return cache.GetOrAdd(arg, Factory);
    }

    private IWinEventHookWrapper Factory(WinEventHookArguments x)
    {
        return factory.Create(x);
    }
}
