/*
 * Turns window location-change events into a stream of one window's screen rectangle, and wraps
 * that stream in an object that raises property changes. Track creates an out-of-context WinEvent
 * hook for location changes, keeps only events for the given handle, reads the rectangle on each
 * and drops repeats. A tracker from CreateTracker watches its Window property, switches to a fresh
 * Track stream whenever Window changes, and copies each distinct rectangle into Bounds. That
 * subscription is held in Anchors.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        WindowEventFilter filter;
        filter = new WindowEventFilter();
        filter.WindowHandle = window;
        // EventMin and EventMax are both the location-change event, so the hook delivers only that
        // kind; the default item added at the start makes Select read the current rectangle before
        // any event arrives.
        return hookFactory.Create(new WinEventHookArguments
        {
            Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
        }).WhenWindowEventTriggered.Where(filter.IsTargetWindowEvent).StartWithDefault().Select(filter.GetWindowRectangle).DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowEventFilter
    {
        public IWindowHandle WindowHandle;

        internal bool IsTargetWindowEvent(WinEventHookData eventData)
        {
            // The hook reports moves of every window, so only events whose handle equals the
            // tracked one pass.
            return eventData.WindowHandle == WindowHandle.Handle;
        }

        internal Rectangle? GetWindowRectangle(WinEventHookData eventData)
        {
            // The event data is not used; the rectangle is read again from the tracked handle.
            return UnsafeNative.RetrieveWindowRectangle(WindowHandle.Handle);
        }
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker, IDisposableReactiveObject, IDisposable, INotifyPropertyChanged
    {
        private readonly WindowBoundsTrackerFactory factory;

        private IWindowHandle window;

        private Rectangle? bounds;

        public IWindowHandle Window
        {
            get
            {
                return window;
            }
            set
            {
                if (object.Equals(window, value))
                {
                    return;
                }
                RaiseAndSetIfChanged(ref window, value, "Window");
            }
        }

        public Rectangle? Bounds
        {
            get
            {
                return bounds;
            }
            private set
            {
                if (Nullable.Equals(Bounds, value))
                {
                    return;
                }
                RaiseAndSetIfChanged(ref bounds, value, "Bounds");
            }
        }

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            TrackerDelegates delegates;
            delegates = new TrackerDelegates();
            delegates.Factory = owner;
            delegates.Tracker = this;
            factory = delegates.Factory;
            // Switch drops the previous window's stream when Window changes, so bounds of an old
            // window never reach Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(delegates.TrackWindowBounds)
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(delegates.SetBounds)
                .AddTo(Anchors);
        }

        private sealed class TrackerDelegates
        {
            public WindowBoundsTrackerFactory Factory;

            public WindowBoundsTracker Tracker;

            internal IObservable<Rectangle?> TrackWindowBounds(IWindowHandle window)
            {
                // A null Window yields a single null for Bounds rather than calling Track, whose
                // filter would read Handle from null.
                if (window == null)
                {
                    return Observable.Return(default(Rectangle?));
                }
                return Factory.Track(window);
            }

            internal void SetBounds(Rectangle? value)
            {
                Tracker.Bounds = value;
            }
        }
    }
}
