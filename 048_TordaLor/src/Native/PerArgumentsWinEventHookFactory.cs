/*
 * Gives out one hook wrapper for each distinct argument value. The wrapped factory builds it on
 * the first request, and later requests get the cached instance.
 */
using System.Collections.Concurrent;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class PerArgumentsWinEventHookFactory : TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory;
    /// <summary>
    /// Keys use the default equality of the arguments type, so equal argument values share one
    /// wrapper; entries are never removed.
    /// </summary>
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hookCache = new(EqualityComparer<WinEventHookArguments>.Default);

    public PerArgumentsWinEventHookFactory(TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // If several threads first ask at once, the delegate may run more than once, but only one
        // stored result is returned.
        return hookCache.GetOrAdd(arguments, CreateNewInstance);
    }

    private IWinEventHookWrapper CreateNewInstance(WinEventHookArguments arguments)
    {
        return winEventHookFactory.Create(arguments);
    }
}
