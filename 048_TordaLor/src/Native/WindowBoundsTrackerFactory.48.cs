/*
 * Turns location-change window events into a stream of one window's screen rectangle, and wraps
 * that stream in a tracker with a settable window. Track opens an out-of-context hook for location
 * changes and keeps only events for the given handle. StartWithDefault lets the rectangle be read
 * once before any event arrives, since the Select ignores each item's value. BoundsTracker watches
 * its Window property and moves to a new Track stream whenever it changes, writing each result
 * into Bounds; its subscription is held in Anchors.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using System.Windows.Forms;
using PInvoke;
using TordaLor.Domain;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    /// <summary>
    /// Each subscription creates its own hook through the factory, and each event causes a fresh
    /// rectangle read, so DistinctUntilChanged drops events that leave the rectangle unchanged.
    /// </summary>
    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        return winEventHookFactory.Create(new WinEventHookArguments
            {
                Flags = WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new BoundsTracker(this);
    }
    
    private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory factory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public BoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;
            // Switch drops the previous window's stream when Window changes, so events from an old
            // handle never overwrite Bounds; a null window yields null bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null
                    ? Observable.Return<Rectangle?>(null)
                    : factory.Track(x))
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
                // Skipping equal values avoids a notification that would resubscribe and recreate
                // the hook for the same window.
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
                // Nullable.Equals treats null and null as equal, so clearing bounds twice raises
                // only one notification.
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
