/*
 * Turns a window handle into a stream of that window's screen rectangle, which is re-read whenever
 * an out-of-context WinEvent hook reports a location change for it. The nested tracker exposes a
 * settable Window and republishes the latest rectangle as its Bounds property. When Window
 * changes, the tracker moves to the new window's stream, and it reports null while no window is
 * set.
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

        /// <summary>
        /// Each call creates its own hook limited to location-change events, then drops events for
        /// other handles. The initial item lets the rectangle be read once before any event
        /// arrives. DistinctUntilChanged suppresses events that leave the rectangle the same.
        /// </summary>
        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            return hookFactory.Create(new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                })
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new WindowBoundsTracker(this);
        }

        private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackerFactory factory;
            private IWindowHandle window;
            private Rectangle? bounds;

            public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
            {
                this.factory = factory;

                // Switch drops the previous window's stream when Window changes, so late events
                // from an old window cannot overwrite Bounds. A null window yields a single null,
                // which clears Bounds.
                this.WhenAnyValue(x => x.Window)
                    .Select(x => x == null ? Observable.Return<Rectangle?>(null) : factory.Track(x))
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
                    // Skipping equal values avoids a change notification, which would make
                    // WhenAnyValue build a fresh hook for the same window.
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
                    // Nullable.Equals treats two nulls as equal, so clearing Bounds twice raises
                    // only one notification.
                    if (Nullable.Equals(Bounds, value))
                    {
                        return;
                    }

                    bounds = value;
                    RaisePropertyChanged(nameof(Bounds));
                }
            }
        }
    }
}
