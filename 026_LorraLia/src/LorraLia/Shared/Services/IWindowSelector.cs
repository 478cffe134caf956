/*
 * Disposable reactive selector that holds a target match expression, an optional filter predicate
 * and a visibility flag. It exposes the active window and an immutable snapshot of the matching
 * windows.
 */
using System;
using System.Collections.Immutable;
using DynamicData;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services;

public interface IWindowSelector : IDisposableReactiveObject
{
    IWindowHandle ActiveWindow { get; }

    ImmutableArray<IWindowHandle> MatchingWindowList { get; }

    IObservableList<IWindowHandle> WindowList { get; }

    WindowMatchExpression TargetWindow { get; set; }

    Predicate<IWindowHandle> WindowFilter { get; set; }

    string WindowTitle { get; set; }

    /// <summary>
    /// This takes IntPtr while IsIgnored takes nint; both map to the same runtime type, so they
    /// accept the same handle values.
    /// </summary>
    IWindowHandle ResolveByHandle(IntPtr hWnd);
    
    IWindowHandle GetForegroundWindow();
    
    bool OnlyVisible { get; set; }

    bool IsIgnored(nint hWnd);
}
