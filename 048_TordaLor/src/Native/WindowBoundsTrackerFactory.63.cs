/*
 * Turns Windows location-change events into a stream of one window's screen rectangle, and wraps
 * that stream in a tracker object with a settable Window and a privately set Bounds. Track hooks
 * EVENT_OBJECT_LOCATIONCHANGE out of context and keeps only events for the given handle. Each
 * tracker re-runs Track whenever its Window changes and copies the results into Bounds.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public WindowBoundsTrackerFactory(Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // The event payload itself is discarded: the rectangle is re-read from the handle each
        // time, and DistinctUntilChanged drops moves that leave it unchanged.
        return winEventHookFactory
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
            
            // Switch disposes the previous window's hook stream when Window changes, so stale
            // events can't overwrite Bounds; a null Window yields a single null.
            this.WhenAnyValue(x => x.Window)
                .Select(window => window == null ? Observable.Return<Rectangle?>(default) : owner.Track(window))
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
                // Skipping equal values avoids a redundant notification and a needless
                // resubscription through WhenAnyValue.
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
                // Nullable.Equals treats two nulls as equal, so clearing already-null bounds
                // raises nothing.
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
