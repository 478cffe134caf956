/*
 * Caches hook wrappers per argument set: the first request creates one through the inner factory,
 * and later requests with equal arguments reuse it.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookWrapperFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> registry = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookWrapperFactory)
    {
        this.hookWrapperFactory = hookWrapperFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments info)
    {
        // If first calls race, the inner factory may run more than once, but only one result is
        // stored and returned.
        return registry.GetOrAdd(info, CreateInternal);
    }

    private IWinEventHookWrapper CreateInternal(WinEventHookArguments info)
    {
        return hookWrapperFactory.Create(info);
    }
}
