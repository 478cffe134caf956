/*
 * Holds the tracked foreground window and raises a change notification only when a different
 * handle is assigned.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using TordaLor.Native.Utilities;
using TordaLor.Scaffolding;
using TordaLor.Services;
using PInvoke;
using Prism.Mvvm;

namespace TordaLor.Native;

internal sealed partial class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    /// <summary>
    /// Period of the polling timer that is built in the constructor.
    /// </summary>
    private static readonly TimeSpan ForegroundWindowRefreshInterval = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Equal handles return early, so repeated reads of the same window notify nobody.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
