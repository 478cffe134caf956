/*
 * Caches hook wrappers per argument set, so equal arguments get back the wrapper the inner factory
 * built first.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
  private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
  private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

  public WinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
  {
    this.factory = factory;
  }

  public IWinEventHookWrapper Create(WinEventHookArguments request)
  {
    // Concurrent callers may each run the inner factory for the same key, but only one result is
    // kept and returned to all of them.
    return cache.GetOrAdd(request, key => factory.Create(key));
  }
}
