/*
 * Caches hook wrappers by argument value, so equal arguments passed to Create share one wrapper
 * built by the inner factory.
 */
using System.Collections.Concurrent;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachingWinEventHookFactory(TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments args)
    {
        // Under concurrent first calls the inner factory may run more than once, but every caller
        // gets the single stored wrapper.
        return cache.GetOrAdd(args, _ => factory.Create(args));
    }
}
