/*
 * Wraps another hook factory so that arguments comparing equal share one hook wrapper, created on
 * first request and then kept in a thread-safe dictionary.
 */
using System.Collections.Concurrent;
using TordaLor.Native;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new();

    public CachingWinEventHookFactory(
        IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        hookFactory = factory;
    }
        
    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // When threads race on the same key, GetOrAdd may call CreateHook more than once, but only
        // one result is stored and returned to every caller.
        return hooksByArguments.GetOrAdd(arguments, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
    {
        return hookFactory.Create(arguments);
    }
}
