/*
 * Holds the current foreground window handle and raises a property-change notification only when a
 * different handle is assigned.
 */
using TordaLor.Scaffolding;
using Observable = System.Reactive.Linq.Observable;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan MouseWheelThrottleTimespan = 250.Milliseconds();
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static object.Equals accepts null on either side, so a repeated value, including
            // null twice, returns without notifying subscribers.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
