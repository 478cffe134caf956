/*
 * Reports a window's screen rectangle as an observable that reads the bounds again whenever
 * Windows raises a location-change event for that window. Each Track call builds its own
 * out-of-context event hook and turns each matching event into a fresh rectangle read. The nested
 * tracker has a settable Window and a read-only Bounds. It subscribes to Track again whenever
 * Window changes and publishes null while no window is set.
 */
using System;
using System.Drawing;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookWrapperFactory;

    public WindowBoundsTrackerFactory(
        IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookWrapperFactory)
    {
        this.eventHookWrapperFactory = eventHookWrapperFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Events for other windows are dropped by comparing handles, and DistinctUntilChanged
        // stops events that leave the rectangle unchanged from emitting again.
        return eventHookWrapperFactory
            .Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            })
            .WhenWindowEventTriggered.Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new BoundsTracker(this);
    }

    private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public BoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;

            // Switch unsubscribes from the previous window's stream when Window changes, so that
            // window's events no longer reach Bounds. The subscription is held in Anchors and ends
            // with the tracker.
            this.WhenAnyValue(x => x.Window)
                .Select(x => (x == null) ? Observable.Return((Rectangle?)null) : owner.Track(x))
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
                RaisePropertyChanged(nameof(Window));
            }
        }

        public Rectangle? Bounds
        {
            get => bounds;
            private set
            {
                // Skipping equal values means property-change notifications fire only on real
                // bounds changes.
                if (bounds == value)
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged(nameof(Bounds));
            }
        }
    }
}
