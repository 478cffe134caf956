/*
 * Hands out WinEvent hook wrappers. Each wrapper is built through the wrapped factory only the
 * first time a given argument set is seen, and later calls with equal arguments get the stored
 * wrapper back.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32.SafeHandles;
using PInvoke;
using TordaLor.Bindings;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    /// <summary>
    /// Keyed by the argument value, so lookups rely on the equality of WinEventHookArguments. This
    /// class never removes an entry.
    /// </summary>
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new();

    public CachingWinEventHookFactory(TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Callers with equal arguments share one wrapper.
        return hooksByArguments.GetOrAdd(arguments, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
    {
        return hookFactory.Create(arguments);
    }
}
