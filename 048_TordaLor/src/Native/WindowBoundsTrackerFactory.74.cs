/*
 * Reports a window's on-screen rectangle as an observable stream, driven by location-change events
 * from a WinEvent hook. Track builds the stream for one window handle. CreateTracker returns a
 * tracker object that follows whichever handle is assigned to its Window property and republishes
 * the latest rectangle as Bounds.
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
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Each call creates its own out-of-context hook that receives only location-change events.
        // Events for other windows are filtered out by comparing handles, each remaining event
        // triggers a fresh rectangle read, and consecutive identical rectangles are suppressed.
        return TordaLor.Scaffolding.ObservableExtensions.StartWithDefault(Observable.Where(hookFactory.Create(new WinEventHookArguments
        {
            Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
        }).WhenWindowEventTriggered, (WinEventHookData x) => x.WindowHandle == window.Handle)).Select((WinEventHookData x) =>
            (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle)).DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker, IDisposableReactiveObject, IDisposable
    {
        private readonly WindowBoundsTrackerFactory owner;

        private IWindowHandle window;

        private Rectangle? bounds;

        public IWindowHandle Window
        {
            get => window;
            set
            {
                if (!Equals(window, value))
                {
                    window = value;
                    RaisePropertyChanged("Window");
                }
            }
        }

        public Rectangle? Bounds
        {
            get => bounds;
            private set
            {
                // Nullable rectangles are compared by value, so setting the same rectangle again,
                // or null again, raises no change notification.
                if (!Nullable.Equals(Bounds, value))
                {
                    bounds = value;
                    RaisePropertyChanged("Bounds");
                }
            }
        }

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;

            // Switch drops the subscription to the previous window's stream whenever Window
            // changes, so rectangles from an old handle stop reaching Bounds. Setting Window to
            // null emits a single null, which clears Bounds.
            this.WhenAnyValue((WindowBoundsTracker x) => x.Window).Select(delegate(IWindowHandle trackedWindow)
            {
                if (trackedWindow != null)
                {
                    return this.owner.Track(trackedWindow);
                }

                return Observable.Return<Rectangle?>(null);
            }).Switch().DistinctUntilChanged()
                .Subscribe(delegate(Rectangle? newBounds) { Bounds = newBounds; }).AddTo(base.Anchors);
        }
    }
}
