/*
 * Holds overlay state: enabled, visible and wireframe flags, the last active window, and the
 * handles of the overlay windows. Callers read child view models from the overlay views' data
 * contexts and can return focus to the remembered window through native SetForegroundWindow, which
 * nested activation controllers also use for one overlay view.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Interop;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;
using Unit = System.Reactive.Unit;

namespace TordaLor.Native
{
    public sealed partial class OverlayWindowController : DisposableReactiveObject, IOverlayWindowController
    {
        private static long overlayIndex;

        private readonly ReadOnlyObservableCollection<IntPtr> windowHandles;
        private readonly string windowName;
        private readonly IScheduler scheduler;
        private readonly ISourceList<OverlayWindowView> overlayWindowsSource;
        private readonly IWindowTracker windowTracker;
        private readonly IFluentLog log;

        private bool showWireframes;
        private bool isVisible;
        private bool isEnabled;
        private IWindowHandle lastActiveWindow;

        private IFluentLog Log => log;

        public bool ShowWireframes => showWireframes;

        public bool IsVisible => isVisible;

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                // Change notification fires only on a real change, so assigning the same value
                // again does not wake subscribers.
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public IWindowHandle LastActiveWindow
        {
            get => lastActiveWindow;
            private set
            {
                // object.Equals also covers null on either side, so clearing an already empty
                // value raises nothing.
                if (Equals(lastActiveWindow, value))
                {
                    return;
                }
                lastActiveWindow = value;
                RaisePropertyChanged(nameof(LastActiveWindow));
            }
        }

        public IOverlayViewModel[] GetChildren()
        {
            // Views whose data context is not an OverlayContentControl are skipped; the result is
            // a new array, empty when there are no overlay views.
            return overlayWindowsSource.Items
                .Select(x => x.DataContext)
                .OfType<OverlayContentControl>()
                .Select(x => x.Content)
                .ToArray();
        }

        public void ActivateLastActiveWindow()
        {
            var lastActiveWindow = LastActiveWindow;
            // With no remembered window this is a no-op.
            if (lastActiveWindow == null)
            {
                return;
            }
            UnsafeNative.SetForegroundWindow(lastActiveWindow.Handle);
        }

        private bool isWindowOverlay(IntPtr windowHandle)
        {
            // Linear search over the overlay handle collection.
            return windowHandles.Contains(windowHandle);
        }

        private class OverlayActivationController : IActivationController
        {
            private readonly OverlayWindowView window;

            public OverlayActivationController(OverlayWindowView window)
            {
                this.window = window;
            }

            public void Activate()
            {
                // WindowInteropHelper supplies the Win32 handle of this WPF window for the native
                // foreground call.
                UnsafeNative.SetForegroundWindow(new WindowInteropHelper(window).Handle);
            }
        }
    }
}
