/*
 * Keeps one hook wrapper per distinct argument set: the first Create for given arguments builds it
 * through the inner factory, and later calls with equal arguments get the cached instance.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> wrappersByArguments = new();

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // If callers race, GetOrAdd may run CreateWrapper more than once, but only one result is
        // stored and returned.
        return wrappersByArguments.GetOrAdd(arguments, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments arguments)
    {
        return winEventHookFactory.Create(arguments);
    }
}
