/*
 * Holds the current foreground window handle, which only this class can set, and raises a
 * ForegroundWindow property change only when a different handle is stored.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;
/// <summary>
/// Tracks foreground window.
/// </summary>
internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan OverlayTimeout = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow; public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals counts two nulls as equal, so assigning the same handle again, or null
            // over null, raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged("ForegroundWindow");
        }
    }
}
