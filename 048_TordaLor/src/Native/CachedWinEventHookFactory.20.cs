/*
 * Wraps another hook factory so that equal hook arguments share one wrapper, cached for this
 * factory's lifetime.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> impl;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> instances = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> impl)
    {
        this.impl = impl;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameters)
    {
        // Concurrent callers may each run impl.Create for one key, but only one result is stored
        // and returned.
        return instances.GetOrAdd(parameters, x => impl.Create(x));
    }
}
