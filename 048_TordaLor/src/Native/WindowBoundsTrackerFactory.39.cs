/*
 * Turns window location-change events into a stream of one window's screen rectangle, and wraps
 * that stream in a bindable tracker object. Track hooks EVENT_OBJECT_LOCATIONCHANGE out of context
 * through the injected factory and keeps only the events for the given handle. CreateTracker
 * builds a tracker whose Bounds follows whichever Window is currently assigned.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using DynamicData;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

#nullable enable
namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> windowBoundsObjFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> windowBoundsObjFactory)
    {
        this.windowBoundsObjFactory = windowBoundsObjFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // StartWithDefault makes the first rectangle read happen as soon as someone subscribes,
        // before the window moves. The event data is ignored, and the rectangle is always read
        // fresh from the handle. Events that leave the rectangle unchanged emit nothing.
        return windowBoundsObjFactory.Create(
                new WinEventHookArguments {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                })
            .WhenWindowEventTriggered
            .Where(eventData => eventData.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select((WinEventHookData eventData) => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory windowBoundsFactory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            windowBoundsFactory = factory;
            // Switch drops the previous window's subscription when Window changes, and a null
            // Window yields a single null Bounds. The subscription is kept in Anchors, so it lives
            // until the tracker is disposed.
            this.WhenAnyValue(x => x.Window)
                .Select(windowHandle => windowHandle == null ? Observable.Return<Rectangle?>(null) : windowBoundsFactory.Track(windowHandle))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(rect => Bounds = rect)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // The guard raises PropertyChanged only on a real change, so WhenAnyValue does not
                // restart tracking for the same handle.
                if (Equals(window, value))
                {
                    return;
                }
                window = value;
                RaisePropertyChanged("Window");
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
                RaisePropertyChanged("Bounds");
            }
        }
    }
}
