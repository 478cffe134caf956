/*
 * Turns Windows location-change events into a stream of one window's screen rectangle, and wraps
 * that stream in a bindable tracker object. Track hooks EVENT_OBJECT_LOCATIONCHANGE out of context
 * and keeps only events for the given handle. It also emits once at subscription, reads the
 * window's current rectangle on each emission, and drops repeated values. CreateTracker returns a
 * tracker whose Window property drives Track through Switch, so Bounds follows whichever window is
 * set, and a null window gives a null Bounds.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventFactory)
    {
        this.winEventFactory = winEventFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // The initial emission lets subscribers get the current rectangle before any event
        // arrives. DistinctUntilChanged suppresses events for this handle that leave the rectangle
        // unchanged.
        return winEventFactory
            .Create(new WinEventHookArguments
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
        return new BoundsTracker(this);
    }

    private sealed class BoundsTracker : DisposableReactiveObject,
                                         IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory windowBoundsTracker;
        private IWindowHandle window;
        private Rectangle? bounds;

        public BoundsTracker(WindowBoundsTrackerFactory windowBoundsTracker)
        {
            this.windowBoundsTracker = windowBoundsTracker;

            // Switch disposes the previous window's stream whenever Window changes. Adding the
            // subscription to Anchors ends it when the tracker is disposed.
            this.WhenAnyValue(x => x.Window)
                .Select(window => (window == null) ? Observable.Return<Rectangle?>(default) : windowBoundsTracker.Track(window))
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
                // Assigning the same window again returns here, so no change notification fires
                // and Track is not called again.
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
