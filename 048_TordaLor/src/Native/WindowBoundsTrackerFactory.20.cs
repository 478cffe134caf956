/*
 * Turns window-location-change events into a stream of a window's screen rectangle. Track hooks
 * the out-of-context location-change event, keeps only events for the given handle and re-reads
 * the rectangle for each. CreateTracker returns a stateful object: setting its Window switches
 * which window is tracked, and Bounds holds the latest rectangle.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
        {
            this.hookFactory = hookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
        {
            // The hook's event range is the single location-change event. The Select ignores the
            // event payload and queries the current rectangle, so DistinctUntilChanged drops
            // events that leave the rectangle unchanged.
            return hookFactory.Create(new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                })
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == windowHandle.Handle)
                .StartWithDefault()
                .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new BoundsTracker(this);
        }

        private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackerFactory factory;
            private IWindowHandle window;
            private Rectangle? bounds;

            public BoundsTracker(WindowBoundsTrackerFactory factory)
            {
                this.factory = factory;
                // Switch drops the previous window's stream whenever Window changes, so only the
                // newest window feeds Bounds. A null window yields a single null rectangle. The
                // subscription is added to Anchors.
                this.WhenAnyValue(x => x.Window)
                    .Select(window => window == null ? Observable.Return<Rectangle?>(null) : this.factory.Track(window))
                    .Switch()
                    .DistinctUntilChanged()
                    .Subscribe(bounds => Bounds = bounds)
                    .AddTo(Anchors);
            }

            public IWindowHandle Window
            {
                get => window;
                set
                {
                    // Skipping equal values avoids a change notification, which would otherwise
                    // make WhenAnyValue emit and rebuild the hook subscription.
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
}
