/*
 * Turns window location-change events into a stream of window rectangles, and wraps that stream in
 * a tracker that exposes the latest rectangle as a property. Track hooks location changes, keeps
 * only events for the given handle, reads the rectangle on each event and drops repeats.
 * BoundsTracker switches to a fresh Track stream whenever Window is assigned.
 */
using System.Drawing;
using System.Reactive;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Services;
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

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Each call creates its own hook, and EventMin equal to EventMax limits it to the
        // location-change event alone.
        return winEventHookFactory
            .Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.NONE,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new BoundsTracker(this);
    }

    #region Class: BoundsTracker 
    
    private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory factory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public BoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;

            // A null Window yields null Bounds, and Switch drops the previous window's stream, so
            // only the latest window drives Bounds. The subscription is kept in Anchors.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x is null ? Observable.Return((Rectangle?) null) : factory.Track(x))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get { return window; }
            set
            {
                // Assigning the same window raises no change, so no new hook stream is started.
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
            get { return bounds; }
            private set
            {
                if (Equals(Bounds, value))
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
    #endregion
}
