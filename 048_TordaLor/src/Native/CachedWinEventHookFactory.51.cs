/*
 * Returns one cached hook wrapper per distinct argument value, built by the inner factory on first
 * request.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> unityFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> unityFactory)
    {
        this.unityFactory = unityFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameter)
    {
        // Concurrent first calls may each run the inner factory, but only one result is kept and
        // returned to all callers.
        return cache.GetOrAdd(parameter, parameter => unityFactory.Create(parameter));
    }
}
