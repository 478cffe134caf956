/*
 * Caches hook wrappers by argument value: the first request builds one through the inner factory,
 * and later equal requests reuse that wrapper.
 */
using TordaLor.Prism;
using System.Collections.Concurrent;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments context)
    {
        // Racing first calls for one key may each run the inner factory, but all of them get the
        // one stored wrapper.
        return cache.GetOrAdd(context, static (x, self) => self.factory.Create(x), this);
    }
}
