/*
 * Holds the current foreground window handle as a property that notifies subscribers when it
 * changes.
 */
using System;
using System.Reactive.Linq;
using System.Windows.Forms;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // Only this class can assign the handle, and assigning a value equal to the stored one
        // raises no notification.
        private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
