/*
 * Caches hook wrappers per argument value, so repeated Create calls with equal arguments share one
 * wrapper built once by the inner factory.
 */
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly System.Collections.Concurrent.ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameters)
    {
        // Concurrent first calls for equal arguments may each run the inner factory, yet all get
        // the one stored wrapper.
        return cache.GetOrAdd(parameters, _ => factory.Create(_));
    }
}
