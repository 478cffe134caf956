/*
 * Caches hook wrappers per argument set, so equal arguments reuse one wrapper built by the inner
 * factory.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WinEventHookWrapperFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new();

    public WinEventHookWrapperFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments key)
    {
        // Under concurrent calls the inner factory may run more than once, but only one result is
        // kept and returned.
        return hooksByArguments.GetOrAdd(key, hookFactory.Create);
    }
}
