/*
 * Hands out one shared hook wrapper per argument set, building it through the inner factory on the
 * first request.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WinEventHookWrapperFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> wrappersByArguments = new();
    
    public WinEventHookWrapperFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
    {
        this.wrapperFactory = wrapperFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Under a race the inner factory may run more than once for a key, but only one result is
        // kept and returned.
        return wrappersByArguments.GetOrAdd(arguments, key =>  wrapperFactory.Create(key));
    }
}
