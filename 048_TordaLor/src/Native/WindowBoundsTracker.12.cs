/*
 * Turns Win32 location-change events for one window into a stream of its screen rectangle, and
 * exposes that stream as a bindable property. Track hooks EVENT_OBJECT_LOCATIONCHANGE out of
 * context, keeps events for the window's handle, reads the rectangle at start and on each match,
 * and drops repeats. The nested tracker watches its Window property, switches to a fresh Track
 * stream on each change, and sets Bounds to null when Window is null; the subscription lasts until
 * Anchors is disposed.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reactive.Linq;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PInvoke;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class NativeWindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public NativeWindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Each call creates its own hook. StartWithDefault emits before any event, so the
        // rectangle is read at once rather than after the first move.
        return winEventHookFactory
            .Create(new WinEventHookArguments
            {
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker() => new WindowBoundsTracker(this);

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly NativeWindowBoundsTrackerFactory boundsTracker;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(NativeWindowBoundsTrackerFactory boundsTracker)
        {
            this.boundsTracker = boundsTracker;
            
            // Switch drops the previous window's stream, so late events for an old window cannot
            // overwrite Bounds after Window changes.
            this.WhenAnyValue(x => x.Window)
                .Select(w => w == null? Observable.Return<Rectangle?>(default) : boundsTracker.Track(w))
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
            private set => RaiseAndSetIfChanged(ref bounds, value);
        }
    }
}
