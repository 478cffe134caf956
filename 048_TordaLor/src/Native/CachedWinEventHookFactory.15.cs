/*
 * Caches one hook wrapper per argument set: the first request for given WinEventHookArguments
 * builds a wrapper through the injected factory, and later requests with equal arguments reuse it.
 */
using System.Collections.Concurrent;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>
        hooksByArguments = new();

    private readonly Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;

    public CachedWinEventHookFactory(Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Concurrent first calls with equal arguments may each run CreateHook, but every caller
        // gets the one wrapper the dictionary kept.
        return hooksByArguments.GetOrAdd(arguments, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
    {
        return hookFactory.Create(arguments);
    }
}
