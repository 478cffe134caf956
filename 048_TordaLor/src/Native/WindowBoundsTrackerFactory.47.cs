/*
 * Turns window location-change events into a stream of one window's rectangle, and wraps that
 * stream in a bindable tracker. Track gets a hook from the injected factory, keeps only the events
 * for the given handle, and reads the window's rectangle on each one, dropping repeated values.
 * Each tracker made by CreateTracker holds the factory, so setting its Window starts tracking
 * through Track and publishes each result as Bounds.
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

    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // Each Track call creates its own hook; EventMin and EventMax are the same, so it reports
        // location changes only.
        return eventHookFactory.Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            })
            .WhenWindowEventTriggered
            .Where(
                x => x.WindowHandle == windowHandle.Handle
            )
            .StartWithDefault()
            .Select(
                x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle)
            )
            .DistinctUntilChanged()
            ;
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
            // Switch drops the previous window's subscription whenever Window changes; a null
            // Window yields a single null, which clears Bounds.
            this
                .WhenAnyValue(x => x.Window)
                .Select(x => x != null ? parent.Track(x) : Observable.Return((Rectangle?)null))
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
                // Skipping equal values means re-assigning the same window does not restart
                // tracking.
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
            // Bounds is written only by the subscription in the constructor.
            private set
            {
                if (Equals(bounds, value))
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
