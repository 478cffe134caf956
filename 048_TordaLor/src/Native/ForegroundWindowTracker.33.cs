/*
 * Keeps the current foreground window handle and raises a change notification for ForegroundWindow
 * only when its private setter receives a different handle.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using TordaLor.Native;
using TordaLor.Scaffolding;
using PInvoke;
using static PInvoke.User32;
using TordaLor.Logging;
using Microsoft.Extensions.DependencyInjection;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ListenTimeout = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get { return foregroundWindow; }
        private set
        {
            // The static object.Equals treats two nulls as equal and calls the handle's own Equals
            // otherwise, so reassigning an equal handle returns early without notifying
            // subscribers.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
