/*
 * Turns window location-change events into observable streams of one window's screen rectangle.
 * Track filters hook events to a handle, reads the rectangle per event and drops repeats. The
 * nested tracker keeps Bounds in step with a settable Window.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;
using WindowBounds = System.Nullable<System.Drawing.Rectangle>;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(
        [NotNull] IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<WindowBounds> Track(
        [NotNull] IWindowHandle handle)
    {
        // Each call creates its own hook. EventMin and EventMax are the same, so only
        // location-change events are asked for. Events for other windows are filtered out before
        // the rectangle is read.
        return hookFactory
            .Create(
                new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == handle.Handle)
            .StartWithDefault()
            .Select(_ => UnsafeNative.RetrieveWindowRectangle(handle.Handle) as WindowBounds)
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle handle;
        private WindowBounds bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;

            // Switch drops the old window's stream whenever Window changes, so stale rectangles
            // never reach Bounds. A null Window yields a single null bounds.
            this
                .WhenAnyValue(x => x.Window)
                .Select(x => (x == null ? Observable.Return(default(WindowBounds)) : owner.Track(x)))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }

        public IWindowHandle Window { get => handle; set => RaiseAndSetIfChanged(ref handle, value); }

        /// <summary>
        /// The setter is private, so Bounds changes only through the subscription in the
        /// constructor.
        /// </summary>
        public WindowBounds Bounds { get => bounds; private set => RaiseAndSetIfChanged(ref bounds, value); }
    }
}
