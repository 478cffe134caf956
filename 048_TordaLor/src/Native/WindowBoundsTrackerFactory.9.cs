/*
 * Reports a window's on-screen rectangle as an observable stream, and wraps that stream in a
 * tracker object whose Window property can be changed. Track subscribes to location-change window
 * events through a hook from the injected factory, keeps only events for the given handle, and
 * re-reads the rectangle on each one. The tracker reacts to each Window change by switching to a
 * new Track stream, so only the latest window feeds Bounds.
 */
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    /// <summary>
    /// Each call creates its own hook from the factory. StartWithDefault makes the rectangle get
    /// read once right away, before any event arrives, and DistinctUntilChanged drops reads that
    /// repeat the previous rectangle.
    /// </summary>
    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        return hookFactory
            .Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            })
            .WhenWindowEventTriggered
            .Where(eventData => eventData.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(eventData => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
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

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;
            
            this
                .WhenAnyValue(x => x.Window)
                .Select(trackedWindow => trackedWindow == null ? Observable.Return((Rectangle?)null) : this.owner.Track(trackedWindow))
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
