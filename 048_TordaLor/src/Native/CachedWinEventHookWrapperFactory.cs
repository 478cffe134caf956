/*
 * Caches hook wrappers by their arguments: the first request for an argument set builds a wrapper
 * through the injected factory, and later requests with equal arguments get that same stored
 * instance back.
 */
using System.Collections.Concurrent;
using PInvoke;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookWrapperFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> wrappersByArguments = new();

public CachedWinEventHookWrapperFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
{
this.wrapperFactory = wrapperFactory;
}

public IWinEventHookWrapper Create(WinEventHookArguments arguments)
{
// Under a race, GetOrAdd may call CreateWrapper more than once for the same key, but only one
// result is stored and every caller receives it.
return this.wrappersByArguments.GetOrAdd(arguments, this.CreateWrapper);
}

private IWinEventHookWrapper CreateWrapper(WinEventHookArguments arguments)
{
return this.wrapperFactory.Create(arguments);
}
}
