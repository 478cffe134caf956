/*
 * Caches hook wrappers by their arguments: each distinct WinEventHookArguments value gets one
 * wrapper from the inner factory, which later calls reuse.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> realFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> instances = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> realFactory)
    {
        this.realFactory = realFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameter)
    {
        // Racing first calls may each run the inner factory, but only one result is kept and
        // returned.
        return instances.GetOrAdd(parameter, parameter => realFactory.Create(parameter));
    }
}
