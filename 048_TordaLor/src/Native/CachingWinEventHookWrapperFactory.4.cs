/*
 * Hands out one shared hook wrapper per distinct argument value: the first request builds it
 * through the wrapped factory, and later requests with equal arguments get the cached instance
 * back.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookWrapperFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> wrappersByArguments;

    public CachingWinEventHookWrapperFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
    {
        wrappersByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();
        this.wrapperFactory = wrapperFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // When several threads ask for the same new key at once, GetOrAdd may run CreateWrapper
        // more than once, but only one result is stored and returned to all of them.
        return wrappersByArguments.GetOrAdd(arguments, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments arguments)
    {
        return wrapperFactory.Create(arguments);
    }
}
