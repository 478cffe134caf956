/*
 * Wraps an inner factory so that each distinct set of hook arguments gets one shared wrapper,
 * built on first request and reused afterwards.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments args)
    {
        // Reuse depends on how WinEventHookArguments defines equality: arguments that compare
        // equal return the cached wrapper instead of a new hook.
        return cache.GetOrAdd(args, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments args)
    {
        return factory.Create(args);
    }
}
