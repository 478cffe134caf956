/*
 * Reuses hook wrappers per argument set: Create returns the cached wrapper for equal arguments and
 * calls the inner factory only on a miss.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments data)
    {
        // Racing calls with equal arguments may each run CreateEventHook, yet all callers receive
        // the single stored wrapper.
        return cache.GetOrAdd(data, CreateEventHook);
    }

    IWinEventHookWrapper CreateEventHook(WinEventHookArguments data)
    {
        return factory.Create(data);
    }
}
