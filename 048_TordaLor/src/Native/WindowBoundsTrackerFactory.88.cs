/*
 * Streams a window's screen rectangle by listening for out-of-context location-change window
 * events, keeping those for one handle and reading the rectangle again on each. Track builds that
 * stream. CreateTracker returns a reactive object whose Window property drives a Track
 * subscription and whose Bounds property holds the latest rectangle, or null while no window is
 * set.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using JetBrains.Annotations;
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
        // Every matching event reads the rectangle anew, and DistinctUntilChanged then drops reads
        // that equal the previous rectangle, so moves that end where they started emit nothing.
        return winEventHookFactory.Create(new WinEventHookArguments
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
        return new BoundsTracker(this);
    }

    private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory host;
        private IWindowHandle window;
        private Rectangle? bounds;

        public BoundsTracker(WindowBoundsTrackerFactory host)
        {
            this.host = host;

            // Switch drops the previous window's stream whenever Window changes, so only the
            // current window's rectangles reach Bounds. Setting Window to null emits a single
            // null, which clears Bounds.
            this
                .WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return((Rectangle?)null) : host.Track(x))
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
                // An equal handle returns early without raising PropertyChanged.
                if (Equals(window, value))
                {
                    return;
                }
                window = value;
                RaisePropertyChanged();
            }
        }

        [UsedImplicitly]
        public Rectangle? Bounds
        {
            get => bounds;
            private set
            {
                if (Equals(bounds, value))
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
