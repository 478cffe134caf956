/*
 * Produces a stream of screen rectangles for one window by hooking location-change events, keeping
 * only that window's events and re-reading its rectangle on each one. Tracker binds a settable
 * Window to a Bounds property, rebuilding that stream whenever the window changes and reporting
 * null when no window is set.
 */
#region

using System;
using System.Drawing;
using System.Reactive.Linq;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

#endregion

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(
        IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory
    )
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // The hook listens for EVENT_OBJECT_LOCATIONCHANGE only, since min equals max, and reports
        // any window, so the Where filter keeps matching handles; each kept event triggers a fresh
        // rectangle read, and reads equal to the previous one are dropped.
        return hookFactory
               .Create(
                    new WinEventHookArguments
                    {
                        Flags = PInvoke.User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                        EventMin = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                        EventMax = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                    })
               .WhenWindowEventTriggered
               .Where(hookData => hookData.WindowHandle == windowHandle.Handle)
               .StartWithDefault()
               .Select(_ => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
               .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new Tracker(this);
    }

    private sealed class Tracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public Tracker(
            WindowBoundsTrackerFactory owner
        )
        {
            this.owner = owner;
            // Switch drops the previous window's stream whenever Window changes, so stale events
            // cannot overwrite Bounds; a null window yields a single null. Anchors holds the
            // subscription.
            this.WhenAnyValue(x => x.Window)
                .Select(
                     windowHandle => windowHandle == null
                         ? Observable.Return<Rectangle?>(null)
                         : owner.Track(windowHandle))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(newBounds => Bounds = newBounds)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // An equal assignment returns without notifying, so the tracking stream is not
                // rebuilt.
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
