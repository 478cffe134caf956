/*
 * Turns Windows location-change events into a stream of one window's screen rectangle, and wraps
 * that stream in a bindable tracker. Track hooks location changes through the injected factory,
 * keeps only events for the given handle and re-reads the rectangle on each one. TrackerImpl
 * watches its Window property and publishes the results through Bounds.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> filterFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> filterFactory)
    {
        this.filterFactory = filterFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Every call to Track asks the factory for a new hook, so separate calls do not share an
        // event source.
        return filterFactory.Create(
                new WinEventHookArguments
                {
                    Flags = PInvoke.User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                }).WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new TrackerImpl(this);
    }

    private sealed class TrackerImpl : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public TrackerImpl(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;

            // Switch drops the previous window's stream whenever Window changes, so old events
            // cannot overwrite Bounds. A null Window yields a single null.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return((Rectangle?)null) : owner.Track(x))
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
                // Skipping an equal assignment avoids a notification that would make WhenAnyValue
                // rebuild the tracking stream.
                if (Equals(window, value))
                {
                    return;
                }

                window = value;
                RaisePropertyChanged();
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
                RaisePropertyChanged();
            }
        }
    }
}
