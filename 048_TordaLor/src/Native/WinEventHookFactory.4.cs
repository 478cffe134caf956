/*
 * Caches hook wrappers by argument value: Create returns the wrapper stored for equal
 * WinEventHookArguments and calls the inner factory only on a miss.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;

    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> _cache = new();

    public WinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameter)
    {
        // Concurrent misses for equal arguments may each run OnFactory, yet GetOrAdd keeps and
        // returns only one result.
        return _cache.GetOrAdd(parameter, OnFactory);
    }

    private IWinEventHookWrapper OnFactory(WinEventHookArguments arg)
    {
        return factory.Create(arg);
    }
}
