/*
 * Turns location-change window events into a stream of one window's screen rectangle, and wraps
 * that stream in a tracker object whose Bounds follows whichever window is assigned. Track keeps
 * only events for the given handle, reads the window rectangle on each, and drops repeated
 * rectangles. The tracker re-runs Track each time Window changes and writes the results into
 * Bounds, and its subscription is added to Anchors.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reactive;
using System.Reactive.Concurrency;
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
        // Each Track call creates its own hook, and because EventMin equals EventMax, the hook
        // reports only location changes.
        var onMovedOrResized = hookFactory.Create(new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(x => new Rectangle?(UnsafeNative.RetrieveWindowRectangle(window.Handle)))
            .DistinctUntilChanged();

        return onMovedOrResized;
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }
        
    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory parent;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory parent)
        {
            this.parent = parent;
            // A null window yields a single null rectangle, and Switch drops the previous window's
            // stream, so only the current window's rectangles reach Bounds.
            var underlayPositionObservable = this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return<Rectangle?>(null) : parent.Track(x))
                .Switch()
                .DistinctUntilChanged();
            underlayPositionObservable.Subscribe(x => Bounds = x).AddTo(Anchors);
        }
        
        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Assigning the same window returns before any change notification, so the current
                // Track stream is kept rather than replaced.
                if (Equals(window, value))
                {
                    return;
                }
                
                window = value;
                RaisePropertyChanged(nameof(Window));
            }
        }

        public Rectangle? Bounds
        {
            get => bounds;
            private set
            {
                // Nullable comparison checks both presence and value, so setting null over null
                // raises nothing.
                if (bounds == value)
                {
                    return;
                }
                
                bounds = value;
                RaisePropertyChanged(nameof(Bounds));
            }
        }
    }
}
