/*
 * Caches hook wrappers from an inner factory in a thread-safe dictionary keyed by the arguments,
 * so repeated Create calls with equal arguments share one wrapper.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> singleInstanceMap = new();

    public CachedWinEventHookFactory(
        IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments args)
    {
        // Under concurrent first calls for one key, GetOrAdd may run CreateNewInstance more than
        // once, but only one result is stored and returned to all callers.
        return singleInstanceMap.GetOrAdd(args, CreateNewInstance);
    }

    private IWinEventHookWrapper CreateNewInstance(WinEventHookArguments key)
    {
        return factory.Create(key);
    }
}
