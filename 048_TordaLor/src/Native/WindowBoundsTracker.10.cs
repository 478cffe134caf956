/*
 * Turns a window handle into a stream of its screen rectangle by hooking location-change events
 * out of context, keeping those for that window, and re-reading the rectangle on each one. The
 * nested tracker holds a settable Window and republishes the latest rectangle as Bounds, switching
 * streams when the window changes and yielding null when none is set.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using static PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTracker : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory;

        public WindowBoundsTracker(IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory)
        {
            this.eventHookFactory = eventHookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            // The hook delivers location changes for every window, so the Where keeps only this
            // handle's events. StartWithDefault emits once on subscription so the current
            // rectangle is read before any move, and DistinctUntilChanged drops readings equal to
            // the last.
            return eventHookFactory.Create(new WinEventHookArguments
                {
                    Flags = WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                }).WhenWindowEventTriggered
                .Where(x => x.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(x => new Rectangle?(UnsafeNative.RetrieveWindowRectangle(window.Handle)))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new Tracker(this);
        }

        private sealed class Tracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTracker owner;
            private IWindowHandle window;
            private Rectangle? bounds;

            public Tracker(WindowBoundsTracker owner)
            {
                this.owner = owner;
                // Switch drops the previous window's stream when Window changes, so an old
                // window's rectangles stop arriving; the subscription is held in Anchors.
                this.WhenAnyValue(x => x.Window)
                    .Select(w => w == null ? Observable.Return<Rectangle?>(null) : owner.Track(w))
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
                    // Assigning an equal handle raises no change, so the stream is not rebuilt.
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
