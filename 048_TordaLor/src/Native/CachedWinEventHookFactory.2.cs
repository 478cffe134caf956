/*
 * Lets equal argument sets share one hook: the first request builds it through the inner factory,
 * and later requests get the cached instance back.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // If several threads ask for the same new key at once, the inner factory may run more than
        // once, but only one result is kept and returned.
        return hooksByArguments.GetOrAdd(arguments, arg => hookFactory.Create(arg));
    }
}
