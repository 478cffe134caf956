/*
 * Caches hook wrappers by argument set and delegates creation to the inner factory, so equal
 * arguments share one wrapper.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> HookCache = new();
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public WinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // If two threads ask for new arguments at once, the inner factory may run twice, but only
        // one result is stored and returned.
        return HookCache.GetOrAdd(arguments, x => winEventHookFactory.Create(x));
    }
}
