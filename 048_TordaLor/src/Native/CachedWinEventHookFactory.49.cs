/*
 * Wraps another hook factory so that each distinct set of hook arguments yields one shared
 * wrapper, created on first request and returned from the cache afterwards.
 */
using System.Collections.Concurrent;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> inner;

    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooks =
        new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachedWinEventHookFactory(TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> inner)
    {
        this.inner = inner;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments args)
    {
        // Cache hits depend on how WinEventHookArguments defines equality; when first calls race,
        // the inner factory may run more than once, but only one result is stored and returned.
        return hooks.GetOrAdd(args, InternalGet);
    }

    private IWinEventHookWrapper InternalGet(WinEventHookArguments args)
    {
        return inner.Create(args);
    }
}
