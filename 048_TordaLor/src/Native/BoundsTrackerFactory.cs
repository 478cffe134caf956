/*
 * Turns window-location events into a stream of one window's screen rectangle, and wraps that
 * stream in a bindable tracker object. Track hooks location-change events, keeps only those for
 * the given handle, reads the rectangle once at the start and again after each such event, and
 * drops repeats. Each tracker from CreateTracker re-subscribes through Track whenever its Window
 * property changes and publishes the result as Bounds.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PInvoke;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class BoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

        public BoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
        {
            this.winEventHookFactory = winEventHookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
        {
            // Each Track call creates its own hook. EventMin and EventMax are equal, so only
            // location-change events are delivered.
            var windowTracker = winEventHookFactory.Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            });

            // StartWithDefault injects one item so the rectangle is read at once rather than on
            // the first move. The Select ignores the event's contents and re-reads the rectangle
            // each time.
            return windowTracker.WhenWindowEventTriggered
                .Where(x => x.WindowHandle == windowHandle.Handle)
                .StartWithDefault()
                .Select(x => UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new BoundsTracker(this);
        }

        private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly BoundsTrackerFactory parent;
            private IWindowHandle window;
            private Rectangle? rect;
            
            public BoundsTracker(BoundsTrackerFactory parent)
            {
                this.parent = parent;
                // Switch drops the previous window's stream when Window changes, and a null Window
                // yields a single null Bounds. The subscription is added to Anchors.
                this.WhenAnyValue(x => x.Window)
                    .Select(x => x == null ? Observable.Return<Rectangle?>(null) : parent.Track(x))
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
                    // Assigning the same window does nothing, so tracking is not restarted and no
                    // change is raised.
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
                get => rect;
                private set
                {
                    if (Nullable.Equals(Bounds, value))
                    {
                        return;
                    }
        
                    rect = value;
                    RaisePropertyChanged();
                }
            }
        }
    }
}
