/*
 * Caches hook wrappers from the wrapped factory by their arguments, so equal argument sets share
 * one wrapper held in a concurrent dictionary.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;
internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }
    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Cache hits rely on the arguments' equality. Under concurrent calls with a new key,
        // GetOrAdd may run CreateHook more than once, but only one result is stored and returned.
        return hooksByArguments.GetOrAdd(arguments, CreateHook);
    }
    private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
    {
        return hookFactory.Create(arguments);
    }
}
