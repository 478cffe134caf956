/*
 * Produces a stream of a window's screen rectangle by hooking out-of-context location-change
 * events, keeping only those for the given handle and reading the rectangle again on each one. The
 * nested tracker exposes a settable Window and a read-only Bounds. Each Window change switches to
 * a new tracking stream whose values are written into Bounds, and that subscription is added to
 * Anchors.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory)
    {
        this.eventHookFactory = eventHookFactory;
    }

    /// <summary>
    /// The event's own data is discarded; each matching event triggers a fresh rectangle read for
    /// the handle, and identical consecutive rectangles are dropped.
    /// </summary>
    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        return eventHookFactory
            .Create(new WinEventHookArguments { Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT, EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE, EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
            .DistinctUntilChanged();
    }

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public IWindowBoundsTracker CreateTracker()
    {
        return new ReactiveWindowBoundsTracker(this);
    }
    
    private sealed class ReactiveWindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory boundsTrackerFactory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public ReactiveWindowBoundsTracker(WindowBoundsTrackerFactory boundsTrackerFactory)
        {
            this.boundsTrackerFactory = boundsTrackerFactory;
            // Switch drops the previous window's stream when Window changes, so stale events
            // cannot overwrite Bounds; a null Window emits a single null, clearing Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x != null ? boundsTrackerFactory.Track(x) : Observable.Return((Rectangle?)null))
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
                // Reassigning the same window raises nothing, so tracking is not restarted.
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
                // Two nulls, or two equal rectangles, count as unchanged, so no notification is
                // raised.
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
