/*
 * Caches WinEvent hook wrappers so that equal hook arguments share one wrapper, asking the
 * injected factory for a new wrapper only when no cached one matches.
 */
using System.Collections.Concurrent;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;

    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments =
        new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Under concurrent calls with the same new key, GetOrAdd may run CreateHook more than
        // once, but only one wrapper is stored and returned to every caller.
        return hooksByArguments.GetOrAdd(arguments, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
    {
        return hookFactory.Create(arguments);
    }
}
