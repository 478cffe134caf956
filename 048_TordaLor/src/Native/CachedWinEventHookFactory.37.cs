/*
 * Caches hooks by their arguments: the first Create call for given arguments builds a hook through
 * the inner factory, and later calls return that same instance.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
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
        // Concurrent calls for the same arguments may run the inner factory more than once, yet
        // all receive the one stored hook.
        return hooksByArguments.GetOrAdd(arguments, CreateHook);

        IWinEventHookWrapper CreateHook(WinEventHookArguments hookArguments)
        {
            return hookFactory.Create(hookArguments);
        }
    }
}
