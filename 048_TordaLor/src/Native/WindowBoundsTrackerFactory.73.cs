/*
 * Turns Windows location-change events into a stream of one window's screen rectangle, and wraps
 * that stream in a bindable tracker object. Track builds an out-of-context hook for
 * EVENT_OBJECT_LOCATIONCHANGE, keeps only events for the given handle, reads the window rectangle
 * on each one and drops repeated values. BoundsTracker watches its Window property, moves to a
 * fresh Track stream whenever it changes, and copies each result into Bounds, which raises change
 * notifications.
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
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
        {
            this.winEventHookFactory = winEventHookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
        {
            // Each call creates its own hook. The leading item from StartWithDefault makes the
            // rectangle be read once at subscription instead of only after the first move. Event
            // contents are ignored; only the live rectangle is used.
            var boundsChanged = winEventHookFactory
                .Create(
                    new WinEventHookArguments
                    {
                        Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                        EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                        EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                    })
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == windowHandle.Handle)
                .StartWithDefault()
                .Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle));
            // Location events that leave the rectangle the same produce no output.
            return boundsChanged
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new BoundsTracker(this);
        }
        
        private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackerFactory owner;
            private IWindowHandle windowHandle;
            private Rectangle? bounds;

            public BoundsTracker(WindowBoundsTrackerFactory owner)
            {
                this.owner = owner;
                    
                // Switch drops the old window's stream when Window changes, so its events never
                // reach Bounds; a null window yields a single null.
                this
                    .WhenAnyValue(x => x.Window)
                    .Select(window => window == null ? Observable.Return<Rectangle?>(default) : owner.Track(window))
                    .Switch()
                    .DistinctUntilChanged()
                    .Subscribe(x => Bounds = x)
                    .AddTo(Anchors);
            }

            public IWindowHandle Window
            {
                get => windowHandle;
                set
                {
                    // Setting the same handle again raises nothing, so the stream is not rebuilt.
                    if (Equals(windowHandle, value))
                    {
                        return;
                    }

                    windowHandle = value;
                    RaisePropertyChanged(nameof(Window));
                }
            }

            public Rectangle? Bounds
            {
                get => bounds;
                private set
                {
                    // Unchanged bounds raise no notification.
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
