/*
 * Returns one shared hook wrapper per distinct argument value. Create looks the arguments up in a
 * thread-safe dictionary, and only on a miss does it call the inner factory through CreateWrapper.
 */
using System.Collections.Concurrent;
using Unity;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    /// <summary>
    /// Entries are never removed, so each wrapper lives as long as this factory.
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache;

    public CachedWinEventHookFactory(TordaLor.Prism.IFactory<WinEventHookWrapper,WinEventHookArguments> factory) 
    {
        this.factory = factory; 
        this.cache = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();
    }

    public IWinEventHookWrapper Create(WinEventHookArguments winEventArgs)
    {
        // Under concurrent calls with the same key, GetOrAdd may run CreateWrapper more than once,
        // but only one result is stored and returned to every caller.
        return cache.GetOrAdd(winEventArgs, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(global::TordaLor.Native.WinEventHookArguments winEventArgs)
    {
        return factory.Create(winEventArgs);
    }
}
