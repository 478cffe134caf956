/*
 * Caches hook wrappers by their arguments, so equal arguments share one wrapper. The first request
 * for a key goes to the wrapped factory, and later requests reuse the stored result.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

#pragma warning disable IDE0130
namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookOrigFactory)
    {
        winEventHookFactory = winEventHookOrigFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments key)
    {
        // Key equality comes from WinEventHookArguments' Equals and GetHashCode. If several
        // threads make the first call for a key at once, CreateImpl may run more than once, but
        // only one result is stored and every caller gets it.
        return hooksByArguments.GetOrAdd(key, CreateImpl);
    }

    private IWinEventHookWrapper CreateImpl(WinEventHookArguments key)
    {
        return winEventHookFactory.Create(key);
    }
}
