/*
 * Turns a window handle into a stream of that window's screen rectangle by listening for
 * location-change window events and reading the rectangle again each time one arrives. Track
 * builds that stream directly. CreateTracker returns a bindable object whose Bounds follows
 * whichever Window is assigned, moving to a new stream when the window changes. That subscription
 * lasts until the tracker's Anchors are disposed.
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
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory;

        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory)
        {
            this.eventHookFactory = eventHookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
        {
            // The hook runs out of context and only receives location-change events, and events
            // for other windows are dropped by comparing handles. StartWithDefault emits once up
            // front, so the current rectangle is read before any event arrives.
            // DistinctUntilChanged drops events that did not actually move or resize the window.
            return eventHookFactory.Create(new WinEventHookArguments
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
                
                // Switch drops the previous window's stream whenever Window changes. A null window
                // yields a single null, which clears Bounds.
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
                    // Assigning the same handle again raises no PropertyChanged, so WhenAnyValue
                    // does not rebuild the tracking stream.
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
                    // Only the constructor's subscription writes Bounds.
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
