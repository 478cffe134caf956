/*
 * Turns window move and resize notifications into a stream of one window's screen rectangle. Track
 * listens for location-change events, keeps only those for the given handle, and re-reads the
 * rectangle for each one. It also reads the rectangle once when the stream is subscribed.
 * CreateTracker wraps this in a bindable object: setting Window moves the subscription to the new
 * handle, and the latest rectangle is stored in Bounds.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookWrapperFactory;

    public WindowBoundsTrackerFactory(
        IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        hookWrapperFactory = hookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // A new wrapper is requested from the factory on every call, limited to the single
        // location-change event type.
        return hookWrapperFactory.Create(
                new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                })
            .WhenWindowEventTriggered
            .Where(eventData => eventData.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }
    
    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            owner = factory;

            // Switch drops the previous window's stream whenever Window changes, so Bounds never
            // takes values from an old handle. A null Window yields a single null.
            this
                .WhenAnyValue(x => x.Window)
                .Select(
                    x =>
                    {
                        if (x == null)
                        {
                            return Observable.Return(default(Rectangle?));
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
            set
            {
                // Returning early on an equal value avoids a change notification and therefore a
                // needless resubscription to the same window.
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
