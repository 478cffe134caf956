/*
 * Produces a stream of a window's screen rectangle, re-read whenever a location-change event
 * arrives for that window's handle, and wraps it in a tracker whose Bounds follows whichever
 * window is assigned. Track creates a new hook from the injected factory on every call. The
 * tracker subscribes in its constructor and moves to a fresh Track stream each time Window
 * changes. That subscription is added to Anchors and ends with it.
 */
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

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle handle)
    {
        // Events for other windows are filtered out by handle, and the prepended start value makes
        // Select read the rectangle once on subscription.
        var triggerOnWindowChange = winEventHookFactory
            .Create(
                new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == handle.Handle)
            .StartWithDefault();
        var bounds = triggerOnWindowChange.Select(_ => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(handle.Handle));

        // Consecutive identical rectangles are suppressed, so subscribers only see real changes.
        return bounds.DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle? window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;

            // Switch unsubscribes from the previous window's stream. A null window yields a single
            // null, so clearing Window also clears Bounds.
            this.WhenAnyValue(x => x.Window).Select(x => x != null ? owner.Track(x) : Observable.Return<Rectangle?>(default))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => this.Bounds = x)
                .AddTo(Anchors);
        }

        public IWindowHandle? Window
        {
            get => window;
            set
            {
                // Assigning an equal value raises no notification, so tracking is not restarted.
                if (object.Equals(window, value))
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
                if (Bounds == value)
                {
                    return;
                }

                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
