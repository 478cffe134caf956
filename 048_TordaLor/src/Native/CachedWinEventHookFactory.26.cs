/*
 * Ensures that each distinct WinEventHookArguments value maps to one shared IWinEventHookWrapper:
 * the first request builds it through the injected factory, and later requests get the cached
 * wrapper from a thread-safe dictionary.
 */
using System.Collections.Concurrent;
using System.Reactive;
using Microsoft.Extensions.DependencyInjection;
using PInvoke;
using TordaLor.Audio;
using TordaLor.Native;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooks = new();
        
    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments eventArgs)
    {
        // If two calls for the same key arrive together, CreateHook may run more than once, but
        // every caller receives the one stored wrapper.
        return hooks.GetOrAdd(eventArgs, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments eventArgs)
    {
        return factory.Create(eventArgs);
    }
}
