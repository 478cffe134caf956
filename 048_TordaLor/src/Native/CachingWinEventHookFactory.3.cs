/*
 * Hands out Win event hook wrappers, building one through the wrapped factory only for arguments
 * not seen before, so callers passing equal arguments share one cached hook.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> providerFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new();

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> providerFactory)
    {
        this.providerFactory = providerFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments hookArguments)
    {
        // Under concurrent calls GetOrAdd may run CreateHook more than once for a key, but only
        // one result is stored and returned.
        return hooksByArguments.GetOrAdd(hookArguments, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments hookArguments)
    {
        return providerFactory.Create(hookArguments);
    }
}
