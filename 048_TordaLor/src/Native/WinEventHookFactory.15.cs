/*
 * Caches one hook wrapper per distinct WinEventHookArguments key, creating each through the inner
 * factory only when that key is first requested.
 */
using System.Collections.Concurrent;
using TordaLor.Native;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public WinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Under contention GetOrAdd may invoke the inner factory more than once for a key, yet
        // every caller receives the single stored wrapper.
        return cache.GetOrAdd(arguments, x => factory.Create(x));
    }
}
