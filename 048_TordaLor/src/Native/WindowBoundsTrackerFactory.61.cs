/*
 * Turns location-change events from a window hook into a stream of window rectangles for one
 * handle, and wraps that stream in a tracker object that exposes the current rectangle as a
 * property. Setting the tracker's Window resubscribes through the factory's Track, and each new
 * rectangle flows into Bounds, which raises change notifications only when the value actually
 * differs.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> diFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> diFactory)
    {
        this.diFactory = diFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // Each call creates its own out-of-context hook for location changes of any window, keeps
        // only events for this handle, and rereads the window rectangle for every item that
        // passes, so the event payload itself is ignored.
        return diFactory
            .Create(new WinEventHookArguments
            {
                EventMin = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                Flags = WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(x => UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle) as Rectangle?)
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

            // Switch drops the previous window's stream whenever Window changes, so rectangles
            // from an old handle stop arriving; a null Window maps to a single null, which clears
            // Bounds. The subscription lasts until Anchors is disposed.
            this
                .WhenAnyValue(x => x.Window)
                .Select(x => x != null ? factory.Track(x) : Observable.Return<Rectangle?>(null))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(base.Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                if (!Equals(window, value))
                {
                    window = value;
                    RaisePropertyChanged("Window");
                }
            }
        }

        public Rectangle? Bounds
        {
            get => bounds;
            private set
            {
                if (!Nullable.Equals(Bounds, value))
                {
                    bounds = value;
                    RaisePropertyChanged("Bounds");
                }
            }
        }
    }
}
