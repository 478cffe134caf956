/*
 * Turns location-change window events into a stream of one window's screen rectangle, and exposes
 * that stream as a bindable property. Track hooks out-of-context location-change events, keeps
 * those for the given handle, and reads the rectangle once at start and again on each event,
 * dropping repeated values. Each tracker watches its Window property, switches to a fresh Track
 * stream whenever it changes, and writes each result into Bounds; the subscription is added to
 * Anchors.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Min and max are the same event type, so only location changes are hooked;
        // StartWithDefault emits before any event so the rectangle is read right after
        // subscribing.
        return winEventHookFactory.Create(new WinEventHookArguments {EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE, EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE, Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT})
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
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

            // Switch drops the previous window's stream as soon as Window changes, so stale
            // rectangles never reach Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x =>
                {
                    if (x is null)
                    {
                        // A null window emits a single null, clearing Bounds instead of leaving
                        // the old window's rectangle.
                        return Observable.Return((Rectangle?)null);
                    }

                    return factory.Track(x);
                })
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
                // Assigning an equal handle raises no change, so the window stream is not rebuilt.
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
