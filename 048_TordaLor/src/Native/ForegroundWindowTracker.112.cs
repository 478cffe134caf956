/*
 * Holds the current foreground window handle as a reactive property, and raises PropertyChanged
 * only when a different handle is stored.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Scaffolding;
using ReactiveUI;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RefreshInterval = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        [CanBeNull]
        get => foregroundWindow;
        private set
        {
            // The static Equals uses the handle's own equality, so assigning an equal handle, or
            // null over null, raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
