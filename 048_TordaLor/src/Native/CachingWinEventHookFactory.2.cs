/*
 * Caches one event-hook wrapper per distinct argument value, building it through the inner factory
 * on first request and reusing it for later equal requests.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> wrappersByArguments = new();

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
    {
        this.wrapperFactory = wrapperFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Racing first calls may each run the inner factory, but only one result is stored and
        // returned to all of them.
        return wrappersByArguments.GetOrAdd(arguments, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments arguments)
    {
        return wrapperFactory.Create(arguments);
    }
}
