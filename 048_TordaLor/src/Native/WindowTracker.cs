/*
 * Holds the current foreground window handle as a reactive property and notifies subscribers only
 * when a different handle is assigned.
 */
#nullable enable
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using PInvoke;
using TordaLor.Communications;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class WindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan DelayFree = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals handles null on either side, so assigning an equal handle, or null
            // when already null, returns before any notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
                
            foregroundWindow = value;
            // Raised after the field update so listeners reading ForegroundWindow see the new
            // handle.
            RaisePropertyChanged();
        }
    }
}
