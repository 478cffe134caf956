/*
 * Publishes a window's screen rectangle as an observable stream that is driven by location-change
 * window events. Track keeps only hook events for the given handle, emits once at subscription,
 * reads the rectangle on each event and drops repeats. CreateTracker returns a reactive object
 * whose Window can be reassigned, and each reassignment switches Bounds to a fresh Track stream.
 */
using System.Reactive.Linq;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<System.Drawing.Rectangle?> Track(IWindowHandle window)
    {
        // EventMin and EventMax are both the location-change event, so the hook covers only that
        // single event kind.
        return hookFactory
            .Create(
                new WinEventHookArguments
                {
                    Flags = 0,
                    EventMin = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(x => (System.Drawing.Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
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

        private System.Drawing.Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;
            // Switch drops the previous window's stream when Window changes, so stale events
            // cannot overwrite Bounds; a null Window yields Bounds of null.
            this.WhenAnyValue(o => o.Window)
                .Select(x => x != null ? this.owner.Track(x) : Observable.Return<System.Drawing.Rectangle?>(null))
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
                // Reassigning the same handle raises no notification, so the Track subscription is
                // not rebuilt.
                if (Equals(window, value))
                {
                    return;
                }

                window = value;
                RaisePropertyChanged(nameof(Window));
            }
        }

        public System.Drawing.Rectangle? Bounds
        {
            get => bounds;

            private set
            {
                // Equal rectangles, or null replacing null, skip the change notification.
                if (Equals(Bounds, value))
                {
                    return;
                }

                bounds = value;
                RaisePropertyChanged(nameof(Bounds));
            }
        }
    }
}
