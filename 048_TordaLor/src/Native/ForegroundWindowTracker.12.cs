/*
 * Keeps the current foreground window handle and publishes it as a property that notifies
 * subscribers through the reactive base class.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using PInvoke;
using TordaLor.Scaffolding;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan FakeRefreshAfter = TimeSpan.FromMilliseconds(250);
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // The setter is private, so outside code can only read the handle, and a notification is
        // raised only when the assigned handle differs from the stored one.
        private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
