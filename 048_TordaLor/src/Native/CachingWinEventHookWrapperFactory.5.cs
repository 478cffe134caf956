/*
 * Caches one hook wrapper per distinct WinEventHookArguments value. Create returns the stored
 * wrapper when the arguments are equal to earlier ones, and only otherwise asks the inner factory
 * to build a new one.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookWrapperFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> wrappersByArguments = new();

    public CachingWinEventHookWrapperFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
    {
        this.wrapperFactory = wrapperFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments eventArguments)
    {
        // Concurrent first calls with equal arguments may each run CreateWrapper, but GetOrAdd
        // stores only one result and returns it to every caller.
        return wrappersByArguments.GetOrAdd(eventArguments, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments eventArguments)
    {
        return wrapperFactory.Create(eventArguments);
    }
}
