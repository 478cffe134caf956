/*
 * Caches one hook wrapper per argument set, so repeated requests with equal WinEventHookArguments
 * share a wrapper, and the inner factory builds a new one only on first request.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class ReusingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> map = new();

    public ReusingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments args)
    {
        // If two threads ask for the same key at once, GetOrAdd may run the delegate twice, but
        // both callers get the single stored wrapper.
        return map.GetOrAdd(args, x => hookFactory.Create(x));
    }
}
