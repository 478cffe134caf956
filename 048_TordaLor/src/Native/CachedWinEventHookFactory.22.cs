/*
 * Shares one hook wrapper per distinct argument value by caching the inner factory's results in a
 * thread-safe dictionary.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;

    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> activeEntries =
        new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameters)
    {
        // Concurrent first calls for one key may each run the inner factory, but all callers get
        // the single stored wrapper.
        return activeEntries.GetOrAdd(parameters, x => factory.Create(x));
    }
}
