/*
 * Turns Windows location-change events into a live rectangle for one window, and wraps that in a
 * tracker whose target window can change at any time. Track gives the stream for a fixed handle.
 * The nested tracker re-subscribes to Track whenever Window changes and copies each value into
 * Bounds.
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
    internal sealed class BoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

        public BoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
        {
            this.winEventHookFactory = winEventHookFactory;
        }

        /// <summary>
        /// The event's own data is ignored: each matching event makes the code read the rectangle
        /// again from the handle, and equal rectangles in a row are dropped.
        /// </summary>
        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            // The minimum and maximum are the same event, so the hook reports only location
            // changes. Each Track call creates its own hook.
            return winEventHookFactory.Create(new WinEventHookArguments()
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                }).WhenWindowEventTriggered
                .Where(x => x.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(x => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new WindowBoundsTracker(this);
        }

        private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly BoundsTrackerFactory factory;

            public WindowBoundsTracker(BoundsTrackerFactory factory)
            {
                this.factory = factory;
                // Switch drops the old window's stream when Window changes, so a previous window
                // no longer updates Bounds. A null window gives a single null. Disposing Anchors
                // ends the subscription.
                this.WhenAnyValue(x => x.Window)
                    .Select(x => x == null ? Observable.Return((Rectangle?) null) : factory.Track(x))
                    .Switch()
                    .DistinctUntilChanged()
                    .Subscribe(x => Bounds = x)
                    .AddTo(Anchors);
            }

            private IWindowHandle window;

            public IWindowHandle Window
            {
                get => window;
                set => RaiseAndSetIfChanged(ref window, value);
            }

            private Rectangle? bounds;

            public Rectangle? Bounds
            {
                get => bounds;
                // The setter is private, so only the constructor's subscription writes Bounds.
                private set => RaiseAndSetIfChanged(ref bounds, value);
            }
        }
    }
}
