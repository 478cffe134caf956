/*
 * Exposes the current foreground window handle as a property that raises change notification only
 * when a different handle is assigned by the class itself.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using PropertyBinder;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan ForegroundWindowThrottleTime = TimeSpan.FromMilliseconds(250);

        private IWindowHandle foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // Static object.Equals accepts null on either side, so assigning an equal handle,
                // or null twice, returns early and raises no event.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }

                foregroundWindow = value;
                RaisePropertyChanged(nameof(ForegroundWindow));
            }
        }
    }
}
