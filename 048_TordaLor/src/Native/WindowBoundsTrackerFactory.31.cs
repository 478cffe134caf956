/*
 * Follows a window's on-screen rectangle by hooking out-of-context location-change events and
 * re-reading the rectangle whenever the watched handle moves. Track builds that stream for one
 * handle. CreateTracker returns an object whose Window property drives it: each assignment
 * switches to a fresh stream, and the latest rectangle is published through Bounds, or null when
 * no window is set.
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
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory)
    {
        this.eventHookFactory = eventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Each Track call asks the factory for its own hook, and it covers only location changes
        // because EventMin and EventMax are equal.
        var locationHandle = eventHookFactory.Create(new WinEventHookArguments
        {
            Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
        });
            
        // StartWithDefault emits one value before any event, so the rectangle is read at once.
        // Events for other windows are dropped, and repeated identical rectangles are suppressed.
        return locationHandle.WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(x => new Rectangle?(UnsafeNative.RetrieveWindowRectangle(window.Handle)))
            .DistinctUntilChanged();
    }
        
    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;
            // Switch unsubscribes from the previous window's stream when Window changes. A null
            // window yields a single null Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x is not null ? owner.Track(x) : Observable.Return((Rectangle?) null))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }

        private IWindowHandle window;

        public IWindowHandle Window
        {
            get => window;
            set
            {
                if (Equals(window, value))
                {
                    return;
                }
                window = value;
                RaisePropertyChanged();
            }
        }

        private Rectangle? bounds;

        public Rectangle? Bounds
        {
            get => bounds;
            // The setter is private, so Bounds changes only through the subscription in the
            // constructor.
            private set
            {
                if (Equals(Bounds, value))
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
