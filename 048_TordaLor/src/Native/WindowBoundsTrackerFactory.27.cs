/*
 * Turns Windows location-change events into a stream of window rectangles and keeps the latest
 * rectangle of a chosen window as a bindable property. Track builds the event stream for one
 * handle. CreateTracker returns a WindowBoundsTracker, which calls Track again each time its
 * Window property changes. That tracker exposes the result as Bounds.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using ReactiveUI;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // Each call creates a separate out-of-context hook whose event range is location changes
        // only. Events for other windows are filtered out, and the rectangle is read fresh for
        // each event. DistinctUntilChanged drops events that leave the rectangle unchanged.
        return winEventHookFactory.Create(
                new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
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
            // Switch disposes the previous window's stream when Window changes, so bounds from an
            // old window cannot arrive late. A null window yields a null rectangle.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x != null 
                    ? factory.Track(x)
                    : Observable.Return<Rectangle?>(null))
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
                // Assigning the same window again raises no notification, so the current
                // subscription is kept.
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
                // Bounds is only written by the subscription, and notifications fire only on real
                // changes.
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
