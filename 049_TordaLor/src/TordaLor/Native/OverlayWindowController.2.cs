/*
 * Keeps a list of overlay windows and brings them, together with the window most recently recorded
 * as active, to the foreground. The IsVisible, ShowWireframes and LastActiveWindow setters raise a
 * change notification only when the value actually changes. Overlay positioning takes each view's
 * native handle and aligns it to a target window, passing the current wireframe setting along.
 * Nested activators let a single overlay view bring itself forward.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows;
using DynamicData;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using ReactiveUI;
using TordaLor.Scaffolding.WPF;
using Prism.Ioc;
using WindowInteropHelper = System.Windows.Interop.WindowInteropHelper;

namespace TordaLor.Native;

internal sealed class OverlayWindowController : DisposableReactiveObject, IOverlayWindowController, IDisposable
{
    private static long OverlayCounter;
    private readonly ReadOnlyObservableCollection<IntPtr> activeOverlayWindowHandles;
    
    private readonly string name;
    private readonly IScheduler scheduler;
    private readonly ISourceList<OverlayWindowView> windows;
    private readonly IWindowTracker windowTracker;
    private readonly IFluentLog Log;
    private bool showWireframes;
    private bool isVisible;
    private bool isEnabled;
    private IWindowHandle lastActiveWindow;

    public bool IsVisible
    {
        get => isVisible;
        private set
        {
            if (isVisible == value)
            {
                return;
            }

            isVisible = value;
            RaisePropertyChanged(nameof(IsVisible));
        }
    }

    public bool IsEnabled => isEnabled;

    public bool ShowWireframes
    {
        get => showWireframes;
        set
        {
            if (showWireframes == value)
            {
                return;
            }

            showWireframes = value;
            RaisePropertyChanged(nameof(ShowWireframes));
        }
    }

    public IWindowHandle LastActiveWindow
    {
        get => lastActiveWindow;
        private set
        {
            // Equals is used so that null and implementations that override equality compare
            // correctly, not only by reference.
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
        // Views whose DataContext is not an OverlayWindowViewModel are skipped, so the array can
        // be shorter than the window list.
        return windows.Items.Select(x => x.DataContext).OfType<OverlayWindowViewModel>().Select(x => x.Content).ToArray();
    }

    public void MoveOverlaysToTop()
    {
        // The first non-zero overlay handle comes first and the last active window second. Zero
        // entries, such as when there is no overlay or LastActiveWindow is null, are dropped, so
        // between zero and two windows are activated.
        var windowsToActivate = new[] {activeOverlayWindowHandles.FirstOrDefault(x => x != IntPtr.Zero), LastActiveWindow?.Handle ?? IntPtr.Zero}.Where(x => x != IntPtr.Zero);
        foreach (var overlayHandle in windowsToActivate)
        {
            UnsafeNative.SetForegroundWindow(overlayHandle);
        }
    }

    private void ActivateChildren(IntPtr windowHandle)
    {
        // EnsureHandle creates the native window if it does not exist yet, so views that have
        // never been shown can still be moved.
        foreach (var childWindowHandle in windows.Items.Select(x => new WindowInteropHelper(x).EnsureHandle()))
        {
            UnsafeNative.MoveOverlayWindow(childWindowHandle, windowHandle, ShowWireframes);
        }
    }

    public void ActivateLastActiveWindow()
    {
        var handle = LastActiveWindow;
        // With no recorded window there is nothing to activate, so the call does nothing.
        if (handle == null)
        {
            return;
        }

        UnsafeNative.SetForegroundWindow(handle);
    }

    private bool HasOverlay(IntPtr windowHandle)
    {
        return activeOverlayWindowHandles.Contains(windowHandle);
    }

    private class WindowActivationController : IActivationController
    {
        private readonly OverlayWindowView hostView;

        public WindowActivationController(OverlayWindowView hostView)
        {
            this.hostView = hostView;
        }

        public void Activate()
        {
            // Handle is IntPtr.Zero until the view's native window has been created, because
            // EnsureHandle is not called here.
            var targetWindow = new WindowInteropHelper(hostView).Handle;
            UnsafeNative.SetForegroundWindow(targetWindow);
        }
    }
}
