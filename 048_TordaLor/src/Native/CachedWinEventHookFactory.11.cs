/*
 * Wraps another hook factory so each distinct argument set yields one shared wrapper, created on
 * first request and afterwards returned from a thread-safe cache.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Concurrent first calls with equal arguments may each run the inner factory, but only one
        // result is stored and returned to all callers.
        return hooksByArguments.GetOrAdd(arguments, args => hookFactory.Create(args));
    }
}
