/*
 * Returns one hook wrapper per distinct argument set: the first request builds it through the
 * wrapped factory and stores it, and later requests get the stored instance.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WinEventHookCache : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cachedInstances = new();

    public WinEventHookCache(IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments key)
    {
        // Under concurrent first requests for one key, the factory may run more than once, but
        // only one result is stored and returned.
        return cachedInstances.GetOrAdd(key, CreateITimerClock);
    }

    private IWinEventHookWrapper CreateITimerClock(WinEventHookArguments key)
    {
        return winEventHookFactory.Create(key);
    }
}
