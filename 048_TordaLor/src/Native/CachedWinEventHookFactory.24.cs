/*
 * Returns one shared hook wrapper per distinct argument set, building it through the inner factory
 * on first request; entries are never evicted.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> wrappersByArguments = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
    {
        this.wrapperFactory = wrapperFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Concurrent first calls may invoke the inner factory twice, but all callers receive the
        // single stored wrapper.
        return wrappersByArguments.GetOrAdd(arguments, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments arguments)
    {
        return wrapperFactory.Create(arguments);
    }
}
