/*
 * Turns window-move events from a WinEvent hook into a stream of one window's screen rectangle,
 * and wraps that stream in a tracker whose Bounds follows whatever window is assigned to it. Each
 * Track call creates its own out-of-context hook for EVENT_OBJECT_LOCATIONCHANGE only, keeps just
 * the events for the given handle, reads the window rectangle on each one and drops repeated
 * rectangles. The tracker subscribes once in its constructor and moves to a new Track stream every
 * time Window changes. That subscription lasts as long as the tracker's Anchors.
 */
using System;
using System.Drawing;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using DynamicData;
using PInvoke;
using TordaLor.Prism;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using ReactiveUI;
using System.Reactive.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory;

        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory)
        {
            this.eventHookFactory = eventHookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            // The event filter compares raw handles. Events from other windows never reach the
            // rectangle query.
            return eventHookFactory.Create(new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                }).WhenWindowEventTriggered
                .Where(x => x.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new WindowBoundsTracker(this);
        }

        private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackerFactory trackerFactory;
            private IWindowHandle window;
            private Rectangle? bounds;

            public WindowBoundsTracker(WindowBoundsTrackerFactory trackerFactory)
            {
                this.trackerFactory = trackerFactory;
                // Switch unsubscribes from the previous window's stream when a new window arrives.
                // A null window produces a single null, which clears Bounds.
                this.WhenAnyValue(x => x.Window)
                    .Select(x => x == null ? Observable.Return<Rectangle?>(null) : trackerFactory.Track(x))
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
                    // If an equal window is assigned, no notification is raised, so WhenAnyValue
                    // does not restart tracking.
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
                    // This is a lifted nullable comparison. Null equals null, and null never
                    // equals a rectangle.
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
