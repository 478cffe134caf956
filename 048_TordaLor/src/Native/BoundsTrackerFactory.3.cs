/*
 * Turns a window handle into a stream of that window's screen rectangle, re-reading the rectangle
 * each time an out-of-context location-change hook reports that window. The factory builds one
 * such stream per handle. The nested tracker watches its Window property, switches to a fresh
 * stream whenever Window changes, and publishes the latest rectangle through Bounds. Its
 * subscription is tied to Anchors.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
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

        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            // StartWithDefault emits one value before any hook event, so the rectangle is read as
            // soon as someone subscribes rather than only after the first move. Where drops events
            // for other windows, and DistinctUntilChanged suppresses events that leave the
            // rectangle unchanged.
            return winEventHookFactory.Create(new WinEventHookArguments{Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT, EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE, EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE})
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new BoundsTracker(this);
        }

        private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly BoundsTrackerFactory factory;
            private IWindowHandle window;
            private Rectangle? bounds;
            
            public BoundsTracker(BoundsTrackerFactory factory)
            {
                this.factory = factory;
                // Switch drops the previous window's stream when Window changes, so an old window
                // no longer drives Bounds. A null Window yields a single null, which clears
                // Bounds.
                this.WhenAnyValue(x => x.Window)
                    .Select(handle => handle == null ? Observable.Return((Rectangle?)null) : factory.Track(handle))
                    .Switch()
                    .DistinctUntilChanged()
                    .Subscribe(x => Bounds = x)
                    .AddTo(Anchors);
            }

            public IWindowHandle Window
            {
                get { return window; }
                set
                {
                    // Returning early on an equal handle raises no change notification, so the
                    // hook stream is not rebuilt for the same window.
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
                get { return bounds; }
                private set
                {
                    if (bounds == value)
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
