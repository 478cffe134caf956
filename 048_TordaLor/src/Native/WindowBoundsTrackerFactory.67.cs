/*
 * Turns a window handle into a stream of its screen rectangle, driven by location-change window
 * events delivered out of context. The tracker built by CreateTracker uses that stream. Setting
 * its Window property picks which window to follow, and the rectangles it gets flow into its
 * Bounds property through a subscription that is held in Anchors from construction on.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // Each call creates its own hook. EventMin and EventMax are equal, so only location-change
        // events are delivered. Events for other windows are filtered out. The rectangle is
        // re-read from the handle for every remaining element rather than taken from the event,
        // and repeats of an unchanged rectangle are dropped.
        return hookFactory.Create(
                                         new WinEventHookArguments
                                         {
                                                 Flags = WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                                                 EventMin = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                                                 EventMax = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                                         })
                                .WhenWindowEventTriggered
                                .Where(x => x.WindowHandle == windowHandle.Handle)
                                .StartWithDefault()
                                .Select(x => new Rectangle?(UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle)))
                                .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject,
                                      IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            var tracker = this;
            owner = factory;
            // When Window changes, Switch drops the previous window's stream. A null Window yields
            // a single null, which clears Bounds.
            this.WhenAnyValue(h => h.Window)
                .Select(window => window == null ? Observable.Return((Rectangle?)null) : factory.Track(window))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(bounds => tracker.Bounds = bounds)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Assigning an equal handle raises no notification, so the pipeline is not rebuilt
                // with a new hook.
                if (object.Equals(window, value))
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
                // Setting the same rectangle, or null over null, raises no notification.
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
