/*
 * Caches hook wrappers so that equal WinEventHookArguments share one wrapper. Create looks the
 * arguments up in a concurrent dictionary and calls the inner factory only on a miss.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WinEventHookWrapperFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public WinEventHookWrapperFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
    {
        this.wrapperFactory = wrapperFactory;
    }
        
    public IWinEventHookWrapper Create(WinEventHookArguments wrapperArgs)
    {
        // Under contention GetOrAdd may run CreateInternal more than once, but only one result is
        // stored and returned.
        return cache.GetOrAdd(wrapperArgs, CreateInternal);
    }

    private IWinEventHookWrapper CreateInternal(WinEventHookArguments wrapperArgs)
    {
        return wrapperFactory.Create(wrapperArgs);
    }
}
