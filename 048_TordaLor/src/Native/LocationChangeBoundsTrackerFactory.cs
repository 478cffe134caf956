/*
 * Turns Win32 location-change events into a stream of rectangles for one window and wraps that
 * stream in a reactive tracker object. Track creates an out-of-context hook through the injected
 * factory, keeps only events for the given handle, reads the window rectangle on each emission and
 * drops repeated rectangles. Each tracker from CreateTracker re-runs Track whenever its Window
 * property changes and publishes the latest rectangle as Bounds, with its subscription held in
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

internal sealed class LocationChangeBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public LocationChangeBoundsTrackerFactory(
        IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // EventMin and EventMax are both LOCATIONCHANGE, so the hook covers that single event
        // type. The final Select ignores the event payload and re-reads the rectangle on every
        // emission, including the one added by StartWithDefault.
        return winEventHookFactory.Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(x => UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new LocationChangeBoundsTracker(this);
    }

    private sealed class LocationChangeBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly LocationChangeBoundsTrackerFactory factory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public LocationChangeBoundsTracker(LocationChangeBoundsTrackerFactory factory)
        {
            this.factory = factory;
            // Switch drops the previous window's stream when Window changes, so only the current
            // window feeds Bounds. A null window publishes null bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return((Rectangle?)null) : factory.Track(x))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Skips the change notification when the same window is assigned again.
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
                // Nullable.Equals treats two nulls as equal and otherwise compares the rectangles
                // by value.
                if (Nullable.Equals(Bounds, value))
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
