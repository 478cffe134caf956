/*
 * Turns Win32 location-change events into a stream of one window's rectangle, and wraps that
 * stream in a bindable tracker. Track builds an out-of-context hook for
 * EVENT_OBJECT_LOCATIONCHANGE, keeps only events whose handle matches the window, and re-reads the
 * rectangle for each one. BoundsTracker watches its Window property, switches to a new Track
 * stream whenever it changes, and publishes the result through Bounds.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Native.ValueTypes;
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
        // Each subscription to the returned stream asks the factory for its own hook.
        return winEventHookFactory.Create(
                new WinEventHookArguments
                {
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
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
            this.WhenAnyValue(x => x.Window)
                .Select(x =>
                {
                    // A null window emits a single null, so Bounds is cleared rather than keeping
                    // the last window's rectangle.
                    if (x == null)
                    {
                        return Observable.Return<Rectangle?>(null);
                    }

                    return owner.Track(x);
                })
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
            // Only the subscription set up in the constructor writes Bounds.
            private set => RaiseAndSetIfChanged(ref bounds, value);
        }
    }
}
