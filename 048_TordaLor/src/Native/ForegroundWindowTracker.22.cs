using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using TordaLor.Scaffolding;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    /// <summary>
    /// Current (active) foreground window
    /// </summary>
    private IWindowHandle foregroundWindow;
    /// <summary>
    /// Maximum rate update with which we accept events from the OS about foreground window
    /// Will effectively limit the response speed of this class
    /// </summary>
    private static readonly TimeSpan MinimumThrottleInterval = TimeSpan.FromMilliseconds(250);

    public IWindowHandle ForegroundWindow
    {
        get
        {
            return foregroundWindow;
        }
        private set
        {
            // Equal values return early, so re-assigning the window that is already current raises
            // no PropertyChanged and listeners are only told of real focus changes.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            foregroundWindow = value;
            // The notification follows the field update, so listeners reading ForegroundWindow see
            // the new window.
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
