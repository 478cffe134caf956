/*
 * Turns Win32 location-change hook events into a stream of one window's screen rectangle, and
 * wraps that stream in a bindable tracker. Track creates a hook through the injected factory,
 * keeps only events for the given handle, rereads the rectangle for each one and drops repeated
 * values. Each tracker made by CreateTracker calls Track on its owner whenever its Window property
 * changes, and publishes the latest result as Bounds.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
        {
            this.winEventHookFactory = winEventHookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            // Each call creates its own hook for EVENT_OBJECT_LOCATIONCHANGE only. The rectangle
            // is read afresh by handle rather than taken from the event, so every emitted value is
            // the window's current bounds.
            return winEventHookFactory.Create(new WinEventHookArguments
                {
                    Flags = PInvoke.User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                })
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new WindowBoundsTrackerImpl(this);
        }

        private sealed class WindowBoundsTrackerImpl : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackerFactory owner;
            private IWindowHandle window;
            private Rectangle? bounds;

            public WindowBoundsTrackerImpl(WindowBoundsTrackerFactory owner)
            {
                this.owner = owner;
                // Switch drops the previous window's stream when Window changes, so only the
                // newest window drives Bounds. A null Window yields a single null, which clears
                // Bounds.
                this.WhenAnyValue(x => x.Window)
                    .Select(wnd => wnd == null ? Observable.Return((Rectangle?)null) : owner.Track(wnd))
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
                    // Skipping equal values avoids a change notification, which would otherwise
                    // restart the tracking pipeline for the same window.
                    if (Equals(window, value))
                    {
                        return;
                    }

                    window = value;
                    this.RaisePropertyChanged(nameof(Window));
                }
            }

            public Rectangle? Bounds
            {
                get { return bounds; }
                private set
                {
                    if (Equals(Bounds, value))
                    {
                        return;
                    }

                    bounds = value;
                    this.RaisePropertyChanged(nameof(Bounds));
                }
            }
        }
    }
}
