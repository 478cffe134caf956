/*
 * Publishes a native window's on-screen rectangle as an observable stream. Track hooks
 * location-change window events, keeps those for the target handle, reads the current rectangle
 * for each one, and drops repeated values. The nested tracker exposes a settable Window and
 * rebuilds that stream whenever Window changes. It writes each resulting rectangle into Bounds,
 * and the subscription is held in Anchors.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using PInvoke;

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
        return winEventHookFactory
            .Create(
                new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory windowTracker;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory windowTracker)
        {
            this.windowTracker = windowTracker;

            // A null Window yields a single null bounds. Switch drops the previous window's
            // stream, so only the current window's rectangle reaches Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == default ? Observable.Return<Rectangle?>(default) : windowTracker.Track(x))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => this.Bounds = x)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Setting the same window again does not raise a change, so no new Track stream is
                // built.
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
                if (Nullable.Equals(Bounds, value))
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged(nameof(Bounds));
            }
        }
    }
}
