/*
 * Shares one hook wrapper per distinct arguments value, creating it through the inner factory on
 * first request and caching it from then on.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> pool = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Concurrent first requests for the same arguments may each call the inner factory, yet
        // all receive the single stored wrapper.
        return pool.GetOrAdd(arguments, CreateMethod);
        IWinEventHookWrapper CreateMethod(WinEventHookArguments m)
        {
            return factory.Create(m);
        }
    }
}
