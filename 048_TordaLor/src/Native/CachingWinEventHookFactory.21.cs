/*
 * Caches hook wrappers by argument value. The first request for a given argument set goes to the
 * inner factory, and later requests with equal arguments get back the stored wrapper.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments val)
    {
        // Concurrent first requests for the same arguments may each run CreateHook, but GetOrAdd
        // keeps and returns only one of the results.
        return hooksByArguments.GetOrAdd(val, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
    {
        return hookFactory.Create(arguments);
    }
}
