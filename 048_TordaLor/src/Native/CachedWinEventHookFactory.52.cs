/*
 * Memoizes hook wrappers by their arguments: the first request for an argument set builds a
 * wrapper through the injected factory, and later equal requests get that same wrapper back.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cachedWrappers = new();
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
    {
        this.wrapperFactory = wrapperFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // If threads race on a new key, the factory may run more than once, but only one wrapper
        // is stored and returned to all callers.
        return cachedWrappers.GetOrAdd(arguments, CreateNewWrapper);
    }

    private IWinEventHookWrapper CreateNewWrapper(WinEventHookArguments args)
    {
        return wrapperFactory.Create(args);
    }
}
