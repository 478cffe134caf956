/*
 * Turns out-of-context location-change WinEvents for one window handle into a stream of that
 * window's rectangle, and wraps it in a tracker whose settable Window drives a read-only Bounds
 * property. Track keeps only events for the given handle and emits once on subscription before any
 * event arrives. Each emission reads the rectangle afresh, and repeated rectangles are dropped.
 * The tracker's subscription is added to Anchors.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using DynamicData;
using PInvoke;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackingObservable : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventhookFactory; 
    
        public WindowBoundsTrackingObservable(
            IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventhookFactory)
        {
            this.winEventhookFactory = winEventhookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            // EventMin and EventMax are equal, so the hook covers only location changes. The event
            // payload is ignored once filtered, and the rectangle is always queried at that
            // moment.
            return winEventhookFactory
                .Create(
                    new WinEventHookArguments
                    {
                        Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                        EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                        EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    })
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(x => UnsafeNative.RetrieveWindowRectangle(window.Handle))
                .DistinctUntilChanged();
        }

        /// <summary>
        /// Each tracker starts with no window, so its Bounds stays null until Window is set.
        /// </summary>
        public IWindowBoundsTracker CreateTracker()
        {
            return new WindowBoundsTracker(this);
        }

        private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackingObservable owner; 

            private IWindowHandle window;
            private Rectangle? bounds;

            public WindowBoundsTracker(WindowBoundsTrackingObservable owner)
            {
                this.owner = owner;
                
                // Switch unsubscribes the previous window's hook when Window changes, so late
                // events from an old window cannot overwrite the new one's bounds; a null window
                // yields a single null.
                this.WhenAnyValue(x => x.Window)
                    .Select(x => x == null ? Observable.Return<Rectangle?>(null) : owner.Track(x))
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
                    // Assigning the same handle again raises no change, so the hook is not
                    // recreated.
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
                    // Only the subscription in the constructor writes Bounds, through this private
                    // setter.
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
}
