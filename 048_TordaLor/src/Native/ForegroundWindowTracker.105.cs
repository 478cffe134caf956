/*
 * Exposes the current foreground window handle as a property that raises a change notification
 * only when a different handle is assigned; a fixed 250 millisecond period is also defined.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Scaffolding;
using ReactiveUI;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // The setter is private, so only this class can replace the handle; assigning the same
        // value again raises no notification.
        private set => RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
    
    private static readonly TimeSpan UpdatePeriod = TimeSpan.FromMilliseconds(250);
}
