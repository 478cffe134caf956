/*
 * Turns a window handle into a stream of that window's on-screen rectangle by hooking
 * out-of-context location-change events and re-reading the rectangle when one targets the handle.
 * Track builds that stream. CreateTracker returns a reactive object with a settable Window; each
 * time Window changes, the object moves to a new Track stream and publishes the latest rectangle
 * in Bounds. A null Window sets Bounds to null.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;
using User32 = PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
        {
            this.winEventHookFactory = winEventHookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
        {
            // Location-change events arrive for every window, so the Where keeps only this
            // handle's. The event payload is ignored and the rectangle is read afresh.
            // DistinctUntilChanged drops events where the window did not move or resize.
            return winEventHookFactory.Create(new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                })
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == windowHandle.Handle)
                .StartWithDefault()
                .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new WindowBoundsTracker(this);
        }
        
        private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackerFactory owner;
            private IWindowHandle window;
            private Rectangle? bounds;

            public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
            {
                this.owner = owner;
                // Switch drops the previous window's stream as soon as Window changes, so an old
                // window's rectangle cannot overwrite the new one's. The subscription is kept in
                // Anchors.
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
                // Only the subscription in the constructor writes Bounds.
                private set
                {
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
}
