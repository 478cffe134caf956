/*
 * Returns one shared hook wrapper per distinct argument set, caching the inner factory's results
 * in a thread-safe dictionary keyed by those arguments.
 */
using System.Collections.Concurrent;
using PInvoke;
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

    public IWinEventHookWrapper Create(WinEventHookArguments parameters)
    {
        // If equal arguments arrive concurrently, the inner factory may run more than once, but
        // only one wrapper is stored and returned.
        return cache.GetOrAdd(parameters, param => factory.Create(param));
    }
}
