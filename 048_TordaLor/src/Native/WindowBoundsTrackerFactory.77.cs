/*
 * Turns Windows location-change events into a stream of one window's rectangle, and wraps that
 * stream in a tracker whose Bounds follows whichever window is assigned to Window. Track builds a
 * fresh out-of-context WinEvent hook through the injected factory on each call. A tracker from
 * CreateTracker calls back into Track whenever its Window changes, and keeps that subscription in
 * Anchors.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> factory;

    public WindowBoundsTrackerFactory(
        IFactory<IWinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    /// <summary>
    /// Each call creates its own hook limited to EVENT_OBJECT_LOCATIONCHANGE and keeps only events
    /// for this window's handle. Event contents are ignored: each remaining element just triggers a
    /// fresh read of the window's rectangle, and repeated equal rectangles are dropped.
    /// </summary>
    public IObservable<Rectangle?> Track(
        IWindowHandle windowHandle)
    {
        return factory.Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            }).WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(
            WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;
            // Switch drops the previous window's stream when Window changes, so its bounds stop
            // arriving, and a null Window sets Bounds to null.
            this.WhenAnyValue(x => x.Window)
                .Select(window => window == null ? Observable.Return<Rectangle?>(null) : owner.Track(window))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(rect => Bounds = rect)
                .AddTo(Anchors);
        }

        public IWindowHandle? Window
        {
            get => window;
            set
            {
                // Skipping equal assignments avoids a change notification that would rebuild the
                // hook.
                if (Equals(window, value))
                {
                   return;
                }
                
                window = value;
                RaisePropertyChanged();
            }
        }

        public Rectangle? Bounds
        {
            get => bounds;
            private set
            {
                if (Bounds == value)
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
