/*
 * Turns Win32 location-change events into a stream of one window's screen rectangle, and wraps
 * that stream in a tracker whose Bounds follows whichever window is assigned. Track hooks only
 * EVENT_OBJECT_LOCATIONCHANGE, keeps events for the given handle, and re-reads the rectangle on
 * each one. The tracker switches streams whenever Window changes and ties its subscription to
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

    public WindowBoundsTrackerFactory(
        IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // Each call creates its own hook, so every Track subscriber chain gets a separate event
        // source.
        return winEventHookFactory.Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            })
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
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return<Rectangle?>(null) : owner.Track(x))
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
                // Skipping equal values avoids raising a change notification that would rebuild
                // the tracking stream for the same window.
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
                if (Equals(Bounds, value))
                {
                    return;
                }

                bounds = value;
                RaisePropertyChanged(nameof(Bounds));
            }
        }
    }
}
