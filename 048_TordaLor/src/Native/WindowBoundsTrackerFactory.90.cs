/*
 * Turns Win32 location-change events into a stream of one window's screen rectangle, and wraps
 * that stream in a reactive object whose Bounds follows whichever Window is assigned. Each Track
 * call creates its own out-of-context hook, keeps only events for the target handle, and reads the
 * rectangle again on each one. The nested tracker switches to a new Track stream whenever Window
 * changes, and its subscription is released through Anchors.
 */
#nullable enable
using System;
using System.Drawing;
using System.Reactive;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public WindowBoundsTrackerFactory(
        IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory
    )
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // EventMin and EventMax are the same value, so the hook only reports location changes.
        var hook = winEventHookFactory.Create(
            new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            }
        );
        // StartWithDefault makes the rectangle be read once on subscription, before any event
        // arrives, and DistinctUntilChanged drops readings equal to the previous one.
        return hook.WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new ReactiveWindowBoundsTracker(this);
    }

    private sealed class ReactiveWindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory windowBoundsTrackerFactory;
        private IWindowHandle? window;
        private Rectangle? bounds;

        public ReactiveWindowBoundsTracker(
            WindowBoundsTrackerFactory windowBoundsTrackerFactory
        )
        {
            this.windowBoundsTrackerFactory = windowBoundsTrackerFactory;
            // Switch drops the previous window's stream when Window changes, and a null Window
            // publishes a single null Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return(default(Rectangle?)) : windowBoundsTrackerFactory.Track(x))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(value => Bounds = value)
                .AddTo(Anchors);
        }

        public IWindowHandle? Window
        {
            get => window;
            set => this.RaiseAndSetIfChanged(ref window, value);
        }

        public Rectangle? Bounds
        {
            get => bounds;
            // Only the constructor's subscription writes Bounds.
            private set => this.RaiseAndSetIfChanged(ref bounds, value);
        }
    }
}
