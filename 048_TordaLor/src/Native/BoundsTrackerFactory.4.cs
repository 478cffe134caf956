/*
 * Turns window location-change events into an observable stream of screen rectangles for one
 * window handle, and wraps that stream in a tracker whose Bounds follows whichever window is
 * assigned. Track filters hook events to the handle, reads the rectangle at start and after each
 * matching event, and drops repeated values. Each tracker subscribes in its constructor and keeps
 * that subscription in Anchors for disposal.
 */
using System;
using System.Drawing;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class BoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public BoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle handle)
    {
        // Each call asks the factory for a hook limited to location-change events.
        // StartWithDefault forces one rectangle read at subscription, so subscribers get the
        // current bounds before the window ever moves.
        return winEventHookFactory
            .Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == handle.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(handle.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : global::TordaLor.Scaffolding.DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly BoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(BoundsTrackerFactory owner)
        {
            this.owner = owner;
            // Switch drops the previous window's stream when Window is reassigned. A null window
            // yields a single null Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return<Rectangle?>(null) : owner.Track(x))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(item => Bounds = item)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get
            {
                return this.window;
            }
            set
            {
                // Reassigning an equal handle raises no change, so the tracking stream is not
                // restarted.
                if (object.Equals(this.window, value))
                {
                    return;
                }

                this.window = value;
                RaisePropertyChanged();
            }
        }

        public Rectangle? Bounds
        {
            get
            {
                return this.bounds;
            }
            // Only the constructor's subscription sets Bounds.
            private set
            {
                if (this.bounds.Equals(value))
                {
                    return;
                }

                this.bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
