/*
 * Holds the current foreground window handle as a property and raises a change notification only
 * when a different handle is assigned.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Windows;
using PInvoke;
using TordaLor.Scaffolding;
using TordaLor.UI;
using ReactiveUI;
using WindowPlacement = TordaLor.Native.WindowPlacement;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
        private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250);

        private IWindowHandle windowHandle;

        public IWindowHandle ForegroundWindow
        {
            get => windowHandle;
            private set
            {
                // Static object.Equals treats two nulls as equal and never throws on a null side,
                // so assigning the same handle twice raises nothing.
                if (Equals(windowHandle, value))
                {
                    return;
                }

                windowHandle = value;
                // Raised after the field update, so handlers reading ForegroundWindow see the new
                // handle.
                RaisePropertyChanged();
            }
        }
}
