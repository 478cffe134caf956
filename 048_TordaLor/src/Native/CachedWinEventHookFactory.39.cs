/*
 * Hands out one shared hook wrapper per distinct set of arguments. Create returns the wrapper
 * already stored for an equal WinEventHookArguments key, or builds one through the injected
 * factory and stores it.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> wrappersByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachedWinEventHookFactory(TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
    {
        this.wrapperFactory = wrapperFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Under concurrent calls for the same key, GetOrAdd may run CreateWrapper more than once,
        // but every caller receives the single stored wrapper.
        return wrappersByArguments.GetOrAdd(arguments, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments arguments)
    {
        return wrapperFactory.Create(arguments);
    }
}
