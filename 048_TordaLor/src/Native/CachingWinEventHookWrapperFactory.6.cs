/*
 * Caches hook wrappers per argument value: Create looks in the concurrent dictionary and calls the
 * injected factory only on a miss, so equal arguments share one wrapper.
 */
using System.Collections.Concurrent;
using System.Reactive;
using PInvoke;
using TordaLor.Native;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookWrapperFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> wrappersByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachingWinEventHookWrapperFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
    {
        this.wrapperFactory = wrapperFactory;
    }
    
    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Racing calls for a new key may each run CreateWrapper, yet all of them receive the
        // single wrapper that gets stored.
        return wrappersByArguments.GetOrAdd(arguments, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments arguments)
    {
        return wrapperFactory.Create(arguments);
    }
}
