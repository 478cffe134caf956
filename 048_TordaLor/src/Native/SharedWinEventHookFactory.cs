/*
 * Caches hook wrappers per argument value, so callers passing equal arguments share one instance
 * and the inner factory builds each only on first request.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class SharedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> internalFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> map = new();

    public SharedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> internalFactory)
    {
        this.internalFactory = internalFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameters)
    {
        // Under concurrent first calls the inner factory may run more than once, but only one
        // result is stored and returned.
        return map.GetOrAdd(parameters, _ => internalFactory.Create(parameters));
    }
}
