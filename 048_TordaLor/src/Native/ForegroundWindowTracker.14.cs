/*
 * Stores the current foreground window handle and raises a ForegroundWindow change notification
 * only when a different handle is assigned.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using PInvoke;
using TordaLor.Scaffolding;
using static System.Reactive.Linq.Observable;
using static PInvoke.User32;

namespace TordaLor.Native
{
    /// <summary>
    /// A global win event hook handler that allows to track currently active window
    /// </summary>
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        /// <summary>
        /// A fixed 250 millisecond interval, shared by all instances because it is static.
        /// </summary>
        private static readonly TimeSpan WmChangeTimeout = TimeSpan.FromMilliseconds(250);
        private IWindowHandle foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // Static Equals treats two nulls as equal, so assigning null over null stays
                // silent.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }

                foregroundWindow = value;
                // Raised after the field update, so listeners reading the getter see the new
                // handle.
                this.RaisePropertyChanged(nameof(ForegroundWindow));
            }
        }
    }
}
