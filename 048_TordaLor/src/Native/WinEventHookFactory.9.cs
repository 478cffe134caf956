/*
 * Returns one shared hook wrapper per distinct arguments value, asking the source factory to build
 * it only the first time those arguments are seen.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;
using TordaLor.Native;
using PInvoke;

namespace TordaLor.Native;

internal sealed class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> source;

    public WinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> source)
    {
        this.source = source;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Under concurrent first calls with equal arguments, GetOrAdd may run CreateHook more than
        // once, but only one result is stored and returned to every caller.
        return cache.GetOrAdd(arguments, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
    {
        return source.Create(arguments);
    }
}
