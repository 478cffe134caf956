/*
 * Tracks a window's screen rectangle as an observable stream driven by out-of-context
 * location-change WinEvents. Track filters hook events to one window handle, reads its rectangle
 * once at subscription and again on each matching event, and suppresses repeated values. The
 * nested tracker watches its own Window property, switches to a fresh Track stream whenever that
 * changes, and publishes the latest rectangle as Bounds. Its subscription is held in Anchors.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime;
using System.Runtime.ExceptionServices;
using System.Windows;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Services;
using TordaLor.Scaffolding;
using ReactiveUI;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // EventMin and EventMax are both LOCATIONCHANGE, so only that event type is hooked. Each
        // call creates its own hook through the factory. StartWithDefault emits one item before
        // any event, so the current rectangle is read immediately rather than after the first
        // move.
        return hookFactory
              .Create(new WinEventHookArguments { EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE, EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE, Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT })
              .WhenWindowEventTriggered
              .Where(eventData => eventData.WindowHandle == window.Handle)
              .StartWithDefault()
              .Select(eventData => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
              .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory factory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;
            // Switch unsubscribes from the previous window's stream when Window changes. A null
            // window maps to a single null, which clears Bounds.
            this
                .WhenAnyValue(x => x.Window)
                .Select(targetWindow => targetWindow == null ? Observable.Return<Rectangle?>(null) : this.factory.Track(targetWindow))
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
                // Assigning an equal handle raises no change notification, so tracking is not
                // restarted for the same window.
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
