/*
 * Holds the current foreground window handle as a ReactiveUI property that notifies observers only
 * when the stored handle actually changes.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using WindowsHook;
using PInvoke;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RefreshThreshold = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static Equals copes with null on either side, so assigning null twice or
            // re-assigning an equal handle raises no change notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            this.RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
