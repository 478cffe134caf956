/*
 * Reports a window's on-screen rectangle as an observable, re-reading it whenever a
 * location-change event arrives for that window's handle. The nested tracker moves this stream to
 * whichever window is assigned to Window and publishes the latest rectangle as Bounds, or null
 * while no window is set. Its subscription is kept in Anchors.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(
        IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // The hook is requested when Track is called, not on subscription. StartWithDefault emits
        // one item at once, so the rectangle is read immediately rather than only after the first
        // move. DistinctUntilChanged then drops events that leave the rectangle unchanged.
        return hookFactory
            .Create(
                new WinEventHookArguments
                {
                    Flags = PInvoke.User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                })
            .WhenWindowEventTriggered.Where(hookData => hookData.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(hookData => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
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

            // Switch drops the previous window's stream whenever Window changes, so only the
            // current window drives Bounds. A null window emits a single null.
            this.WhenAnyValue(x => x.Window)
                .Select(trackedWindow => trackedWindow != null ? factory.Track(trackedWindow) : Observable.Return<Rectangle?>(default))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(newBounds => Bounds = newBounds)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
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
                // Nullable comparison: two nulls count as equal, and a null never equals a
                // rectangle.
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
