/*
 * Keeps a list of overlay views and exposes wireframe, visibility and enabled flags, each raising
 * a change notification only when its value actually changes. Child view models are read from the
 * views' data contexts. Focus can be sent back to the last recorded active window, or to one
 * overlay view, through the Win32 foreground call.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Interop;
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed partial class OverlayWindowManager : DisposableReactiveObject, IOverlayWindowController
{
    private static long IdInc = 0;
    
    private readonly ReadOnlyObservableCollection<IntPtr> ownWindows;
    private readonly string id;
    private readonly IScheduler scheduler;
    private readonly ISourceList<OverlayWindowView> windows;
    private readonly IWindowTracker windowTracker;
    private readonly IFluentLog log;
    private bool showWireframes;
    private bool isVisible;
    private bool isEnabled;
    private IWindowHandle lastActiveWindow;
    private IFluentLog Log => log;

    public bool ShowWireframes
    {
        get => showWireframes;
        set
        {
            // Returning early on an equal value keeps bindings from receiving redundant change
            // notifications.
            if (value == ShowWireframes)
            {
                return;
            }
            showWireframes = value;
            RaisePropertyChanged();
        }
    }

    public bool IsVisible
    {
        get => isVisible;
        set
        {
            if (value == IsVisible)
            {
                return;
            }
            isVisible = value;
            RaisePropertyChanged();
        }
    }

    public bool IsEnabled
    {
        get => isEnabled;
        set
        {
            if (value == IsEnabled)
            {
                return;
            }
            isEnabled = value;
            RaisePropertyChanged();
        }
    }

    public IWindowHandle LastActiveWindow => lastActiveWindow;

    public IOverlayViewModel[] GetChildren()
    {
        // OfType drops views whose DataContext is null or not an OverlayWindowContainer, so the
        // array can be shorter than the window list.
        return windows.Items.Select(x => x.DataContext).OfType<OverlayWindowContainer>().Select(x => x.Content).ToArray();
    }

    public void ActivateLastActiveWindow()
    {
        // Reading the property once into a local means the null check and the foreground call act
        // on the same value.
        var lastActiveWindow = LastActiveWindow;
        if (lastActiveWindow == null)
        {
            return;
        }

        UnsafeNative.SetForegroundWindow(lastActiveWindow.Handle);
    }

    /// <summary>
    /// Tests whether a handle belongs to one of the manager's own windows with a linear scan of the
    /// collection.
    /// </summary>
    private bool IsOverlayWindow(IntPtr handle) => ownWindows.Contains(handle);

    /// <summary>
    /// Wraps one overlay view as an IActivationController, so activating it brings that view's
    /// native window to the front.
    /// </summary>
    private class WindowActivator : IActivationController
    {
        private readonly OverlayWindowView overlayWindowView;
        
        public WindowActivator(OverlayWindowView overlayWindowView)
        {
            this.overlayWindowView = overlayWindowView;
        }

        public void Activate()
        {
            // The handle is looked up on each call; WindowInteropHelper returns IntPtr.Zero if the
            // view has no native window yet.
            UnsafeNative.SetForegroundWindow(new WindowInteropHelper(overlayWindowView).Handle);
        }
    }
}
