/*
 * Turns window location-change hook events into a stream of one window's rectangle and exposes
 * that stream through a bindable tracker object. Track creates an out-of-context WinEvent hook,
 * keeps only events for the given handle, reads the window rectangle and drops repeated values.
 * The nested Tracker switches to a fresh Track stream whenever its Window changes and copies each
 * value into Bounds; a null Window gives a null Bounds.
 */
using System;
using System.Drawing;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PInvoke;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory)
    {
        this.eventHookFactory = eventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Each call creates its own hook, and with EventMin equal to EventMax only location-change
        // events are reported, so every subscriber of every Track call gets a separate hook.
        return eventHookFactory.Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new Tracker(this);
    }

    private sealed class Tracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory factory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public Tracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;

            // Switch drops the previous window's stream as soon as Window changes, so a late
            // rectangle from the old window cannot overwrite Bounds; the subscription is
            // registered in Anchors.
            this.WhenAnyValue(x => x.Window)
                .Select(window => window == null
                    ? Observable.Return<Rectangle?>(null)
                    : factory.Track(window))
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
                // Returning early raises no change notification for an equal handle, so
                // WhenAnyValue does not emit and the current Track stream is kept rather than
                // resubscribed.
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
                // The setter is private, so only the constructor's subscription writes Bounds.
                if (Equals(Bounds, value))
                {
                    return;
                }

                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
