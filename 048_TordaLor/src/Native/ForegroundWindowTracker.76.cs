/*
 * Keeps the tracked foreground window and raises a property-change notification only when a new
 * value differs from the stored one by Equals; the constructor's reactive pipeline is the sole
 * writer, through the private setter.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Properties;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed partial class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker, INotifyPropertyChanged
    {
        [SuppressMessage("ReSharper", "ArrangeAttributes")]
        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // Skipping equal values stops repeated polls of the same window from raising
                // notifications.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }

                foregroundWindow = value;
                RaisePropertyChanged();
            }
        }

        private static readonly TimeSpan UpdateThrottle = TimeSpan.FromMilliseconds(250);

        private IWindowHandle foregroundWindow;
    }
}
