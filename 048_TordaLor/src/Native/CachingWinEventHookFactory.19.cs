/*
 * Caches hook wrappers by argument set, so repeated Create calls with equal arguments return one
 * instance built by the inner factory.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new();

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        hookFactory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments args)
    {
        // If first calls race, GetOrAdd may run CreateHook more than once, but it stores and
        // returns only one result.
        return hooksByArguments.GetOrAdd(args, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments args)
    {
        return hookFactory.Create(args);
    }
}
