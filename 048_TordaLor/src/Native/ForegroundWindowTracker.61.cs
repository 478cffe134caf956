/*
 * Holds the current foreground window as a property whose private setter stores new handles
 * through RaiseAndSetIfChanged, so subscribers hear only real changes.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Microsoft.Extensions.DependencyInjection;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Logging;
using Unit = System.Reactive.Unit;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan POLL_INTERVAL_RESET_DURATION = TimeSpan.FromMilliseconds(250);

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            // Assigning a handle equal to the stored one neither updates the field nor raises a
            // notification.
            private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
        }

        private IWindowHandle foregroundWindow;
    }
}
