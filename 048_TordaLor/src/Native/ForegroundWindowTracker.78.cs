/*
 * Holds the current foreground window handle in a property that only this class can set, routing
 * each assignment through a change-raising helper.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using PInvoke;
using TordaLor.Scaffolding;
using TordaLor.WinApi;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan ReEvaluationFallbackInterval = TimeSpan.FromMilliseconds(250);

        private IWindowHandle _foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => _foregroundWindow;
            // The helper takes the backing field by reference so it can assign the new handle in
            // place.
            private set => this.SetAndRaiseIfChanged(ref _foregroundWindow, value);
        }
    }
}
