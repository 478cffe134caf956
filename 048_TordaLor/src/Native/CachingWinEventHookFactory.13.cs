/*
 * Wraps another hook factory so each distinct set of hook arguments gets one shared hook wrapper,
 * built on the first request and reused afterwards.
 */
namespace TordaLor.Native;

using System.Collections.Concurrent;
using TordaLor.Prism;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new();
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments hookArguments)
    {
        // GetOrAdd calls CreateHook only for arguments not yet cached; concurrent first calls may
        // run it more than once, but only one result is kept and returned.
        return hooksByArguments.GetOrAdd(hookArguments, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments hookArguments)
    {
        return hookFactory.Create(hookArguments);
    }
}
