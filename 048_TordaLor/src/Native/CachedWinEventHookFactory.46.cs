/*
 * Caches hook wrappers by argument set, so equal arguments reuse one instance instead of building
 * another from the wrapped factory.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooks = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments request)
    {
        // Under concurrent calls the inner factory may run more than once per key, but only one
        // result is stored and returned.
        return hooks.GetOrAdd(request, key => factory.Create(key));
    }
}
