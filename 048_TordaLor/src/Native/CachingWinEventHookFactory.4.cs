/*
 * Hands out Win event hook wrappers, building each through the injected factory only the first
 * time a given argument set is seen and returning the cached wrapper on later calls.
 */
using TordaLor.Prism;

using System.Collections.Concurrent;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    /// <summary>
    /// Keyed by argument equality, so equal arguments share one wrapper; nothing here ever removes
    /// an entry.
    /// </summary>
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArgs = new();

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments args)
    {
        return hooksByArgs.GetOrAdd(args, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments args)
    {
        return hookFactory.Create(args);
    }
}
