/*
 * Caches hook wrappers per argument value, so equal WinEventHookArguments share one wrapper and
 * only cache misses reach the base factory.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class ReusingWinEventHookWrapperFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> baseFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cachedWrappers = new();

    public ReusingWinEventHookWrapperFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> baseFactory)
    {
        this.baseFactory = baseFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments window)
    {
            // Under concurrent first calls with the same key, GetOrAdd may run CreateWrapper more
            // than once, but only one result is stored and returned to every caller.
            return cachedWrappers.GetOrAdd(window, CreateWrapper);
        }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments args)
    {
            return baseFactory.Create(args);
        }
}
