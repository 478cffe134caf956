/*
 * Caches event-hook wrappers by their arguments, building each through the inner factory on first
 * request and returning the stored instance for equal arguments afterwards.
 */
using System.Collections.Concurrent;
using PInvoke;
using DynamicData.Binding;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> internalFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> internalStorage = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> internalFactory)
    {
        this.internalFactory = internalFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments args)
    {
        // Under concurrent calls with the same arguments, GetOrAdd may invoke the inner factory
        // more than once, but only one result is stored and returned.
        return internalStorage.GetOrAdd(args, internalFactory.Create);
    }
}
