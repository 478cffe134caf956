/*
 * Produces observable streams of a window's screen rectangle by hooking out-of-context
 * location-change events, keeping only those for one handle, and re-reading the rectangle each
 * time. The nested tracker has a settable Window and a Bounds value that follows whichever window
 * is current, swapping streams whenever Window changes.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using System.Windows.Threading;
using DynamicData;
using PInvoke;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments> WindowEventHookFactory;

    public WindowBoundsTrackerFactory(
        TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments> windowEventHookFactory)
    {
        WindowEventHookFactory = windowEventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // StartWithDefault makes the rectangle get read once at subscription, before any move
        // event arrives, and DistinctUntilChanged drops events that leave the rectangle unchanged.
        return WindowEventHookFactory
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
        private readonly WindowBoundsTrackerFactory factory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;

            // Switch drops the previous window's stream when Window changes, so Bounds never
            // reports a window that is no longer current. A null window yields a single null. The
            // subscription is kept in Anchors, so disposing the tracker ends it.
            this
                .WhenAnyValue(x => x.Window)
                .Select(mwh => mwh == null ? Observable.Return<Rectangle?>(null) : factory.Track(mwh))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(mwh => Bounds = mwh)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Setting the same window again raises no change notification, so the tracking
                // stream is not restarted.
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
                // Nullable.Equals treats two nulls as equal, so repeated null bounds raise no
                // notification.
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
