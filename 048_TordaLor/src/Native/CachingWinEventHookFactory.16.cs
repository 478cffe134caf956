/*
 * Caches hook wrappers from an inner factory in a concurrent dictionary, so equal arguments reuse
 * one wrapper.
 */
using TordaLor.Prism;
using System.Collections.Concurrent;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new();

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Racing first calls may each run the factory; only one wrapper is kept and returned.
        return hooksByArguments.GetOrAdd(arguments, _ => factory.Create(_));
    }
}
