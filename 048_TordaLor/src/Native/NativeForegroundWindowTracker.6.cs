/*
 * Holds the current foreground window as a ReactiveUI property and raises a change notification
 * only when a different handle is assigned.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;
using ReactiveUI;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class NativeForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan LoopDelay = TimeSpan.FromMilliseconds(250);
    
    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals counts two nulls as equal and otherwise uses the handle's own Equals,
            // so assigning an equal handle raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            
            foregroundWindow = value;
            this.RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
