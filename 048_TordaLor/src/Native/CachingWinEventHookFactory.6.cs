/*
 * Hands out one shared hook wrapper per distinct argument set: Create looks the arguments up in a
 * concurrent dictionary and calls the inner factory only on a miss.
 */
using System.Collections.Concurrent;
using TordaLor.Native;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }
    
    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Under a race the delegate may run more than once, but only one result is stored and
        // every caller gets that one.
        return cache.GetOrAdd(arguments, key => factory.Create(key));
    }
}
