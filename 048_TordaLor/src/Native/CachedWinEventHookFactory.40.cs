/*
 * Wraps another hook factory so that equal hook arguments share one wrapper, which is cached for
 * the factory's lifetime and never removed or replaced.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hookCache = new();

    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    /// <summary>
    /// Keys use the arguments' equality, so equal arguments reuse the cached wrapper; under
    /// concurrent first calls the inner factory may run more than once, but all callers get the
    /// single stored wrapper.
    /// </summary>
    public IWinEventHookWrapper Create(WinEventHookArguments arguments) => hookCache.GetOrAdd(arguments, CreateHook);

    private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments) => hookFactory.Create(arguments);
}
