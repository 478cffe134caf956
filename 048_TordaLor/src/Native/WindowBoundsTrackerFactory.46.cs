/*
 * Turns Win32 location-change events into a stream of window rectangles and exposes that stream as
 * a bindable property. Track filters one hook's events to a single window handle, re-reads the
 * rectangle on each event, and suppresses repeated values. The nested tracker watches its Window
 * property and switches to the stream for whichever window is set, writing each rectangle into
 * Bounds.
 */
using System;
using TordaLor.Prism;
using TordaLor;
using TordaLor.Scaffolding;
using System.Drawing;
using ReactiveUI;
using System.Reactive.Linq;
using System.Diagnostics;
using System.Linq;
using PInvoke;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(
        IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Each call creates a new hook through the factory, and setting EventMin and EventMax to
        // the same value limits it to location changes. The rectangle is read again by handle
        // rather than taken from the event. Because StartWithDefault wraps the stream before
        // Select, any value it emits also triggers a rectangle read.
        return TordaLor.Scaffolding.ObservableExtensions.StartWithDefault(hookFactory.Create(new WinEventHookArguments
        {
            Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
        }).WhenWindowEventTriggered.Where(data => data.WindowHandle == window.Handle))
            .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker, IDisposableReactiveObject
    {
        private readonly WindowBoundsTrackerFactory factory;

        private IWindowHandle window;

        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;
            // Switch drops the previous window's stream whenever Window changes. A null Window
            // yields a single null, which clears Bounds. The subscription is added to Anchors.
            ObjectExtensions.AddTo(this.WhenAnyValue(x => x.Window)
                .Select(window => window != null ? factory.Track(window) : Observable.Return<Rectangle?>(null))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(rect => Bounds = rect), Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Returning early on an equal handle skips the notification, so tracking is not
                // restarted.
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
                // Nullable.Equals treats two nulls as equal and otherwise compares the rectangles
                // by value.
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
