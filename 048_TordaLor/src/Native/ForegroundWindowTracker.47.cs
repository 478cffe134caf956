/*
 * Exposes the current foreground window as a reactive property that only this class can set, so
 * observers receive change notifications.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RefreshRate = TimeSpan.FromMilliseconds(250);

    /// <summary>
    /// ReactiveUI.Fody weaves change notification into this auto-property's setter.
    /// </summary>
    [Reactive]
    public IWindowHandle ForegroundWindow { get; private set; }
}
