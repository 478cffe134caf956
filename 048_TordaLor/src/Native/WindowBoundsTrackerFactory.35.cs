/*
 * Turns Win32 location-change events into a stream of one window's screen rectangle, and wraps
 * that stream in a bindable tracker object. Track hooks EVENT_OBJECT_LOCATIONCHANGE out of
 * context, keeps only events whose handle matches the window, and reads the rectangle again for
 * each one. The nested tracker follows its Window property, switching to a fresh Track stream
 * whenever the window changes, and publishes the latest rectangle as Bounds.
 */
using System;
using System.Drawing;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winProcTrackerFactory;

    public WindowBoundsTrackerFactory(
        IFactory<IWinEventHookWrapper, WinEventHookArguments> winProcTrackerFactory)
    {
        this.winProcTrackerFactory = winProcTrackerFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // The rectangle is read from the window rather than taken from the event, so
        // DistinctUntilChanged drops any event that leaves the rectangle unchanged.
        return winProcTrackerFactory
            .Create(new WinEventHookArguments {Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT, EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE, EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE})
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory boundsTracker;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory windowBoundsTrackerFactory)
        {
            boundsTracker = windowBoundsTrackerFactory;

            // Switch stops listening to the previous window's stream when Window changes, so
            // rectangles from an old window are not published. A null Window yields a single null
            // Bounds. The subscription is added to Anchors.
            this.WhenAnyValue(x => x.Window)
                .Select(handle => handle == null ? Observable.Return((Rectangle?) null) : windowBoundsTrackerFactory.Track(handle))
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
                // Assigning the same handle again raises no change notification, so the current
                // stream is not rebuilt.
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
            // The setter is private, so Bounds changes only through the subscription set up in the
            // constructor.
            private set
            {
                if (Rectangle.Equals(Bounds, value))
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
