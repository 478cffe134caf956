/*
 * Memoizes hook wrappers by their arguments: the wrapped factory is called for a new key, and
 * later requests with equal arguments get the stored wrapper back.
 */
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Native.Utils;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    /// <summary>
    /// Entries are only added, never removed here, so each wrapper is kept for this factory's
    /// lifetime; key equality comes from the argument type.
    /// </summary>
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments =
        new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public CachingWinEventHookFactory(TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        return hooksByArguments.GetOrAdd(arguments, (WinEventHookArguments x) => winEventHookFactory.Create(x));
    }
}
