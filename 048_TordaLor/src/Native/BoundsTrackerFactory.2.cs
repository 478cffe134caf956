/*
 * Reports the on-screen rectangle of a window as an observable stream that re-reads the bounds
 * whenever a location-change hook fires for that window. Track builds the stream for one handle.
 * CreateTracker returns a mutable tracker whose Window property drives that stream and whose
 * Bounds property holds the latest rectangle. Changing Window swaps in a new Track stream, and
 * disposing the tracker ends its subscription.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Reactive;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class BoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory;

    public BoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory)
    {
        this.winEventHookWrapperFactory = winEventHookWrapperFactory;
    }

    public IObservable<System.Drawing.Rectangle?> Track(IWindowHandle window)
    {
        // The hook covers only the location-change event, and events from other windows are
        // dropped by comparing handles. Each event is turned into a fresh rectangle read, so the
        // event data itself is ignored, and DistinctUntilChanged suppresses reads that return the
        // same rectangle.
        return winEventHookWrapperFactory.Create(new WinEventHookArguments()
            {Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT, EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE, EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE})
            .WhenWindowEventTriggered.Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(_ => (System.Drawing.Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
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
        private System.Drawing.Rectangle? bounds;

        public BoundsTracker(BoundsTrackerFactory factory)
        {
            this.factory = factory;

            // Switch unsubscribes from the previous window's stream when Window changes, so stale
            // bounds cannot arrive later. A null window emits a single null, which clears Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return<System.Drawing.Rectangle?>(default) : factory.Track(x))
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
                // Setting the same window again raises no notification, so the hook is not
                // recreated.
                if (Equals(window, value))
                {
                    return;
                }

                window = value;
                RaisePropertyChanged();
            }
        }

        public System.Drawing.Rectangle? Bounds
        {
            get => bounds;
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
