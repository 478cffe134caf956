/*
 * Keeps one hook wrapper per distinct argument value: Create returns the stored wrapper for equal
 * arguments, and only builds one through the injected factory when none is stored yet.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments>
        wrapperFactory;

    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>
        hooksByArguments = new();

    public WinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
    {
        this.wrapperFactory = wrapperFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Under concurrent first calls with the same arguments, CreateWrapper may run more than
        // once, but only one result is stored and returned to every caller.
        return hooksByArguments.GetOrAdd(arguments, CreateWrapper);
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments arguments)
    {
        return wrapperFactory.Create(arguments);
    }
}
