/*
 * Wraps another hook factory so that equal WinEventHookArguments share one hook wrapper, cached in
 * a concurrent dictionary for this factory's lifetime and keyed by the arguments' own equality.
 */
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;

    private readonly System.Collections.Concurrent.ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>
        hooksByArguments = new();

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // If first calls with equal arguments run at the same time, the inner factory may run more
        // than once, but every caller gets the one stored wrapper.
        return hooksByArguments.GetOrAdd(arguments, delegate(WinEventHookArguments cand)
        {
            var result = hookFactory.Create(cand);
            return result;
        });
    }
}
