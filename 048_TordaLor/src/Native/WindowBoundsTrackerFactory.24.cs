/*
 * Turns window location-change events into an observable stream of one window's screen rectangle,
 * and wraps that stream in a tracker object with a settable Window property. Track filters
 * out-of-context location-change hook events down to one handle, re-reads the rectangle for each
 * matching event and suppresses repeated values. The nested tracker calls Track again whenever
 * Window changes and copies each result into Bounds.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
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

    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // Each call creates its own hook wrapper through the factory, so every tracked window gets
        // a separate hook. DistinctUntilChanged drops a read equal to the previous one, so events
        // that leave the bounds unchanged emit nothing.
        return winEventHookWrapperFactory
            .Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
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
        private readonly WindowBoundsTrackerFactory factory;

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;

            // Switch drops the previous window's stream when Window changes, so only the current
            // handle's events reach Bounds. A null Window yields a single null Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return<Rectangle?>(default) : factory.Track(x))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }

        private IWindowHandle window;

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Returning early skips the change notification, which would otherwise make
                // WhenAnyValue start a new Track for the same window.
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
                if (bounds == value)
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged();
            }
        }

        private Rectangle? bounds;
    }
}
