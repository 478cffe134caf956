/*
 * Caches one hook wrapper per argument set, so equal arguments share a wrapper. Create returns the
 * stored wrapper for those arguments and only asks the inner factory to build one on a miss.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;

    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hookCache =
        new();

    public WinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameters)
    {
        // Under concurrent calls with the same arguments, GetOrAdd may run CreateInternal more
        // than once, but it stores only one result and returns that to every caller.
        return hookCache.GetOrAdd(parameters, CreateInternal);
    }

    private IWinEventHookWrapper CreateInternal(WinEventHookArguments parameters)
    {
        return hookFactory.Create(parameters);
    }
}
