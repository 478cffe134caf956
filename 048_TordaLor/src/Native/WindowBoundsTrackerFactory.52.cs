/*
 * Turns location-change window events into an observable of one window's screen rectangle, and
 * wraps that stream in a bindable tracker. Track filters the hook's events to the given handle,
 * reads the rectangle and passes on only changed values. A tracker built by CreateTracker feeds
 * its Window property into Track through Switch, so Bounds follows whichever window is currently
 * set.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using PInvoke;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Each call asks hookFactory for a new hook limited to the single event type
        // EVENT_OBJECT_LOCATIONCHANGE.
        return hookFactory
              .Create(
                   new WinEventHookArguments
                   {
                       EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                       EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                   })
              .WhenWindowEventTriggered
              .Where(eventData => eventData.WindowHandle == window.Handle)
              .StartWithDefault()
              .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
              .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory factory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;
            // Switch drops the previous window's stream whenever Window changes. A null window
            // yields a single null, which clears Bounds. The subscription is tied to Anchors.
            this.WhenAnyValue(x => x.Window)
                .Select(trackedWindow => trackedWindow == null
                         ? Observable.Return((Rectangle?)null)
                         : this.factory.Track(trackedWindow))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(newBounds => Bounds = newBounds)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get { return window; }
            set
            {
                // Setting the same window again raises nothing, so the Track subscription is not
                // rebuilt.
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
                // Nullable.Equals treats two nulls as equal and otherwise compares the rectangles
                // by value.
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
