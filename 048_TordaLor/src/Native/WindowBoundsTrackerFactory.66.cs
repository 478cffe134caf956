/*
 * Turns Win32 location-change events into a stream of window rectangles and exposes that stream
 * through a property-based tracker. A tracker watches its Window property, re-runs Track for each
 * new window, and publishes the latest rectangle as Bounds, or null when no window is set.
 */
using System;
using System.Drawing;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory)
    {
        this.winEventHookWrapperFactory = winEventHookWrapperFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // The hook reports moves of every window, so events are filtered to this handle;
        // StartWithDefault forces an initial read before any move, and DistinctUntilChanged drops
        // reads that return the same rectangle.
        return winEventHookWrapperFactory
            .Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            })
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
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;

            // Switch drops the previous window's stream when Window changes, so a stale rectangle
            // never reaches Bounds; the subscription is kept in Anchors.
            this
                .WhenAnyValue(x => x.Window)
                .Select(hwnd => hwnd == null ? Observable.Return<Rectangle?>(null) : owner.Track(hwnd))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(rect => Bounds = rect)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Reassigning the same window raises no notification, so the hook stream is not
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
            get => bounds;
            private set
            {
                // Nullable.Equals treats two nulls as equal, so clearing an empty Bounds raises
                // nothing.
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
