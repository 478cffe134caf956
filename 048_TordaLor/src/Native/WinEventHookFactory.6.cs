/*
 * Caches hook wrappers from an inner factory, so every Create call with equal arguments returns
 * the same wrapper.
 */
using System.Collections.Concurrent;
using PInvoke;

namespace TordaLor.Native;

internal sealed class WinEventHookFactory : TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> inner;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> buffer = new();

    public WinEventHookFactory(TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> inner)
    {
        this.inner = inner;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments args)
    {
        // When several threads make the first call for a key at once, the inner factory may run
        // more than once, but only one result is stored and returned.
        return buffer.GetOrAdd(args, key => inner.Create(key));
    }
}
