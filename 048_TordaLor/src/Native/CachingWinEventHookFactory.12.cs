/*
 * Caches hook wrappers by argument value: the first Create for given WinEventHookArguments builds
 * a wrapper through the inner factory, and later equal arguments get that same instance.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> knownWrappers = new();

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments args)
    {
        // Concurrent first calls may run the inner factory more than once, yet every caller gets
        // the single stored wrapper.
        return knownWrappers.GetOrAdd(args, CreateWinEventHookWrapper);
    }

    private IWinEventHookWrapper CreateWinEventHookWrapper(WinEventHookArguments args)
    {
        return winEventHookFactory.Create(args);
    }
}
