/*
 * Turns window location-change events into a stream of window rectangles and keeps the latest one
 * on a settable tracker object. Track subscribes to a WinEvent hook built by the injected factory,
 * keeps only events for the given handle, and rereads that window's rectangle for each one. Each
 * BoundsTracker watches its own Window property, switches to a fresh Track stream whenever it
 * changes, and writes results into Bounds.
 */
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class BoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public BoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }
    
    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // EventMin and EventMax are the same value, so the hook covers only location changes, and
        // each call to Track asks the factory for a new hook.
        return hookFactory.Create(new WinEventHookArguments
            {
                Flags = WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            }).WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new BoundsTracker(this);
    }
    
    private sealed class BoundsTracker: DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly BoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public BoundsTracker(BoundsTrackerFactory owner)
        {
            this.owner = owner;
            // Switch drops the previous window's stream when Window changes, so late events from
            // an old window cannot overwrite Bounds, and a null window yields a single null.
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
                // Assigning the same handle again raises no change, so the Track stream is not
                // rebuilt.
                if (Equals(window, value))
                    return;
                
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
                    return;
                
                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
