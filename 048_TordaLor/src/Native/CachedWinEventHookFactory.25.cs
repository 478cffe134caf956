/*
 * Wraps another hook factory so that arguments comparing equal share one hook wrapper, which is
 * created on first request and kept for this factory's lifetime.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory: IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        hookFactory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Under concurrent calls the inner factory may run more than once for the same arguments,
        // but every caller gets the one stored wrapper.
        return hooksByArguments.GetOrAdd(arguments, x => hookFactory.Create(x));
    }
}
