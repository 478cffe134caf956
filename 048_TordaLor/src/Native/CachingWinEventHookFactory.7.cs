/*
 * Pools hook wrappers by argument value. Create looks the arguments up in a concurrent dictionary
 * and calls the wrapped factory only on a miss, so arguments that compare equal share one wrapper.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> _winEventHookWrapperFactory;

    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> _pool =
        new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachingWinEventHookFactory(
        IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory)
    {
        _winEventHookWrapperFactory = winEventHookWrapperFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments hookArguments)
    {
        // Under a race GetOrAdd may run CreateInternal more than once for the same key. Only one
        // result is stored and returned to every caller, and any extra wrapper is dropped rather
        // than pooled.
        return _pool.GetOrAdd(hookArguments, CreateInternal);
    }

    private IWinEventHookWrapper CreateInternal(WinEventHookArguments hookArguments)
    {
        return _winEventHookWrapperFactory.Create(hookArguments);
    }
}
