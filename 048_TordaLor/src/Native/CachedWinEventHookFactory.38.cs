/*
 * Wraps another hook factory so that each distinct set of hook arguments yields one shared
 * wrapper. Create looks the arguments up in a concurrent dictionary and calls the inner factory
 * only when no entry exists yet.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : global::TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly global::TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;

    private readonly global::System.Collections.Concurrent.ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new global::System.Collections.Concurrent.ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachedWinEventHookFactory(global::TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Later calls with arguments equal to an earlier key return the stored wrapper instead of
        // creating another hook, so all those callers share it.
        return hooksByArguments.GetOrAdd(arguments, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
    {
        return hookFactory.Create(arguments);
    }
}
