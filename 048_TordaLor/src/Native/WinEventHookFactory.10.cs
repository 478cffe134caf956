/*
 * Caches hooks by their arguments: the inner factory builds a hook the first time an argument set
 * is seen, and later equal arguments get that same stored instance back.
 */
using System.Collections.Concurrent;
using TordaLor.Native;
using TordaLor.Prism;

namespace TordaLor.Native;

sealed internal class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<TordaLor.Native.WinEventHookWrapper, WinEventHookArguments> hookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public WinEventHookFactory(IFactory<TordaLor.Native.WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Under concurrent calls with equal arguments, CreateHook may run more than once, but only
        // one result is stored and every caller receives it.
        return hooksByArguments.GetOrAdd(arguments, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
    {
        return hookFactory.Create(arguments);
    }
}
