/*
 * Turns Win32 location-change events into an observable of one window's screen rectangle. Track
 * hooks only EVENT_OBJECT_LOCATIONCHANGE, keeps events whose handle matches the window, and
 * rereads the rectangle each time, dropping repeats. CreateTracker returns a tracker whose
 * settable Window feeds Track and whose Bounds follows the result.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reactive.Linq;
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
        var eventHookProperties = new WinEventHookArguments
        {
            Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
        };
        // The hook's events are filtered by handle here. Select ignores the event itself, so the
        // StartWithDefault item and each matching event both trigger a fresh rectangle read.
        return winEventHookFactory.Create(eventHookProperties)
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTrackerImpl(this);
    }
    
    private sealed class WindowBoundsTrackerImpl : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTrackerImpl(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;
            // Switch drops the old window's stream when Window changes, and a null window yields a
            // single null. The second DistinctUntilChanged skips equal rectangles across a switch.
            // The subscription is tied to Anchors.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return(default(Rectangle?)) : owner.Track(x))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set => RaiseAndSetIfChanged(ref window, value);
        }

        public Rectangle? Bounds
        {
            get => bounds;
            // Only the subscription above writes Bounds.
            private set => RaiseAndSetIfChanged(ref bounds, value);
        }
    }
}
