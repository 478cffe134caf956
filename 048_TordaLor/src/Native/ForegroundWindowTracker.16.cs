/*
 * Keeps the current foreground window handle and, whenever a different handle is assigned, logs
 * the change and notifies property-changed subscribers.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Nito.AsyncEx;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RefreshDelay = TimeSpan.FromMilliseconds(250);
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // object.Equals accepts null on either side, and an equal value returns early without
            // logging or notifying.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            Log.Debug($"Changed foreground window to {value}");

            // Raised after the field is stored, so handlers that read ForegroundWindow see the new
            // value.
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
