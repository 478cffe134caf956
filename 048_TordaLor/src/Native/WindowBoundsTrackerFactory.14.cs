/*
 * Reports a window's screen rectangle as a stream that re-reads it whenever the system signals a
 * location change for that window. Track builds the stream for one handle. The nested tracker
 * exposes a settable Window and keeps Bounds following whichever window is set.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> windowHook) : IWindowBoundsTrackerFactory
{
    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // Each call creates a new hook limited to location-change events, and the handle filter
        // drops events for other windows.
        return windowHook
            .Create(new WinEventHookArguments { Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT, EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE, EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory factory;
        private IWindowHandle? window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return(default(Rectangle?)) : factory.Track(x))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }

        public IWindowHandle? Window
        {
            get => window;
            set
            {
                // Setting the same window again raises no change, so tracking is not restarted.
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
                if (Nullable.Equals(bounds, value))
                {
                    return;
                }

                bounds = value;
                RaisePropertyChanged(nameof(Bounds));
            }
        }
    }
}
