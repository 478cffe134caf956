/*
 * Turns window-move events into an observable of one window's screen rectangle. Track hooks
 * out-of-context EVENT_OBJECT_LOCATIONCHANGE events through the injected hook factory, keeps the
 * events for the given handle, reads the rectangle at the start and after each matching event, and
 * drops repeated values. CreateTracker wraps this in an object whose settable Window drives its
 * Bounds property.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using ReactiveUI;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventFactory)
    {
        this.winEventFactory = winEventFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle handle)
    {
        // Each call creates its own hook from the factory. Select ignores the event value, so the
        // item prepended by StartWithDefault triggers an immediate rectangle read and a subscriber
        // does not have to wait for the first move.
        return winEventFactory
            .Create(new WinEventHookArguments
            {
                Flags = PInvoke.User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == handle.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(handle.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker() => new WindowBoundsTracker(this);

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory parent;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory parent)
        {
            this.parent = parent;
            // Switch drops the previous window's stream when Window changes, so only the current
            // window feeds Bounds. A null window yields a single null.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return<Rectangle?>(null) : parent.Track(x))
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
            // Only the subscription in the constructor writes this. The equality check keeps
            // PropertyChanged from firing for an unchanged rectangle.
            private set
            {
                if (bounds == value)
                {
                    return;
                }

                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
