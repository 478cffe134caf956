/*
 * Memoizes hook wrappers by argument set. Create looks the arguments up in a thread-safe
 * dictionary and calls the wrapped factory only on a miss, so equal arguments get one shared
 * wrapper.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookHandleFactory;
    /// <summary>
    /// Keys compare by WinEventHookArguments equality, and entries are never removed, so cached
    /// wrappers live as long as this factory.
    /// </summary>
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookHandleFactory)
    {
        this.winEventHookHandleFactory = winEventHookHandleFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments instanceArgs)
    {
        return cache.GetOrAdd(instanceArgs, CreateInternal);
    }

    private IWinEventHookWrapper CreateInternal(WinEventHookArguments args)
    {
        return winEventHookHandleFactory.Create(args);
    }
}
