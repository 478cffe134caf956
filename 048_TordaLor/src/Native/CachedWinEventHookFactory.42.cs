/*
 * Hands out one shared hook wrapper per distinct set of hook arguments. The first Create call for
 * given arguments builds the wrapper through the inner factory and stores it. Later calls with
 * equal arguments return that stored instance.
 */
using System.Collections.Concurrent;
using System.Drawing;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Native;
using Color=System.Drawing.Color;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> eventHookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public CachedWinEventHookFactory(
        IFactory<WinEventHookWrapper, WinEventHookArguments> eventHookFactory)
    {
        this.eventHookFactory = eventHookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments param)
    {
        // When calls for the same key run concurrently, the inner factory may be invoked more than
        // once, but only one result is kept and returned to every caller.
        return cache.GetOrAdd(param, key => eventHookFactory.Create(key));
    }
}
