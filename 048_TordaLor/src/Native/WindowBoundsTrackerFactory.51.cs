/*
 * Tracks a window's screen rectangle, both as an observable stream and as a bindable property.
 * Track hooks location-change events out of process, keeps only those for the given handle,
 * re-reads the rectangle on each one and drops repeats. Trackers from CreateTracker keep the
 * factory and start a new Track stream whenever their Window changes, publishing each result
 * through Bounds.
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
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new BoundsTracker(this);
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Each call creates its own hook through the hook factory. EventMin and EventMax name the
        // same event, so only location changes reach the handle filter.
        return hookFactory.Create(new WinEventHookArguments
        {
            Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
        }).WhenWindowEventTriggered.Where(x => x.WindowHandle == window.Handle).StartWithDefault().Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory factory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public BoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;
            // Switch drops the previous window's stream whenever Window changes, so Bounds never
            // gets an old window's rectangle. A null window yields a single null. The subscription
            // is held in Anchors.
            this.WhenAnyValue(x => x.Window)
                .Select(x =>
                {
                    if (x == null)
                    {
                        return Observable.Return<Rectangle?>(null);
                    }

                    return this.factory.Track(x);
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
                // Assigning the same handle again raises no change, so no new hook stream is
                // started.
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
                if (Bounds == value)
                {
                    return;
                }

                bounds = value;
                RaisePropertyChanged(nameof(Bounds));
            }
        }
    }
}
