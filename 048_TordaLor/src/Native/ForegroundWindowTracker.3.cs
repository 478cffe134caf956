/*
 * Keeps the current foreground window handle as a property and raises a change notification only
 * when a different handle is assigned.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using TordaLor.Scaffolding;
using TordaLor.Services;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle? foregroundWindow;

    public IWindowHandle? ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static Equals also handles null on either side, so assigning an equal handle or
            // null over null sends no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            // Raised after the field is set, so handlers that read ForegroundWindow see the new
            // handle.
            RaisePropertyChanged();
        }
    }

    private static readonly TimeSpan DefaultPollPeriod = TimeSpan.FromMilliseconds(250);
}
