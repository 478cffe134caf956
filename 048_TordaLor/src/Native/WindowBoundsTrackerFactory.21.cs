/*
 * Tracks a window's on-screen rectangle by hooking out-of-context location-change events, keeping
 * only those for one handle, and re-reading the rectangle on each match. Track builds a new
 * hook-backed stream on each call. CachedTracker re-runs Track whenever its Window property
 * changes and stores the latest rectangle in Bounds.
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

    /// <summary>
    /// StartWithDefault emits once before any event arrives, so the current rectangle is read right
    /// after subscription. Equal EventMin and EventMax limit the hook to location changes, and
    /// DistinctUntilChanged drops reads that return the same rectangle.
    /// </summary>
    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        return winEventHookFactory
            .Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
            .DistinctUntilChanged();
    }

        
    public IWindowBoundsTracker CreateTracker()
    {
        return new CachedTracker(this);
    }

    private sealed class CachedTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public CachedTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;
            // Switch disposes the previous window's subscription when Window changes, so events
            // from an old handle stop updating Bounds. A null window yields a single null. The
            // subscription is held in Anchors.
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
                // Assigning an equal handle raises no notification, so the tracking pipeline is
                // not rebuilt.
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
