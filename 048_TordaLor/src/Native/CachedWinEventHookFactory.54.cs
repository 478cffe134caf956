/*
 * Returns one shared hook wrapper per distinct argument value, and calls the wrapped factory only
 * when the cache has no entry for it.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrappedFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrappedFactory)
    {
        this.wrappedFactory = wrappedFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Equal arguments map to the same entry; concurrent first calls may each invoke the
        // wrapped factory, but only one result is stored.
        return cache.GetOrAdd(arguments, CreateWinEventHook);
    }

    private IWinEventHookWrapper CreateWinEventHook(WinEventHookArguments arguments)
    {
        return wrappedFactory.Create(arguments);
    }
}
