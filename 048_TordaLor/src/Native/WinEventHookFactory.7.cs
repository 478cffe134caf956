/*
 * Caches hook wrappers by argument value, so equal arguments share one wrapper built by the inner
 * factory.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public IWinEventHookWrapper Create(WinEventHookArguments args)
    {
        // Racing first calls may each build one; only one is kept.
        return cache.GetOrAdd(args, factory.Create);
    }
}
