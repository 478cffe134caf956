/*
 * Caches hook wrappers by their arguments, so repeated Create calls with equal arguments share one
 * stored wrapper, which the inner factory builds on a cache miss.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> inner;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> itemCache = new();

    public CachedWinEventHookFactory(
        IFactory<WinEventHookWrapper, WinEventHookArguments> inner)
    {
        this.inner = inner;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameters)
    {
        // Entries are never removed here, so cached wrappers live as long as this factory.
        return itemCache.GetOrAdd(parameters, ResolveItemHook);
    }

    private IWinEventHookWrapper ResolveItemHook(WinEventHookArguments parameters)
    {
        return inner.Create(parameters);
    }
}
