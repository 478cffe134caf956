/*
 * Turns a window handle into a stream of that window's screen rectangle, listening for
 * out-of-context location-change events, keeping only those for the handle and reading the
 * rectangle again each time. The nested tracker exposes a settable Window and a read-only Bounds.
 * Setting Window swaps in the stream for the new handle, and a null Window gives null Bounds.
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
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // The Select ignores the event data and reads the current rectangle. DistinctUntilChanged
        // drops events where the rectangle did not change, such as a hide or a z-order move.
        return winEventHookFactory.Create(new WinEventHookArguments
            {
                Flags = PInvoke.User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker() => new WindowBoundsTracker(this);

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory factory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;
            // Switch drops the old window's stream when Window changes, so late events from a
            // previous handle never overwrite Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x is not null ? factory.Track(x) : Observable.Return((Rectangle?)null))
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
                // Assigning the same handle raises no notification, so the stream is not rebuilt.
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
                // Two nulls count as equal, and rectangles are compared by value.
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
