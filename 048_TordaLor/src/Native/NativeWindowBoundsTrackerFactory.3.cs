/*
 * Turns a native window's on-screen rectangle into an observable stream. Track listens to an
 * out-of-context location-change WinEvent hook, keeps only events for the given handle, emits once
 * immediately, reads the rectangle on each event and drops repeated values. BoundsTracker exposes
 * this as a bindable object: assigning Window switches to that window's stream, or to a single
 * null when Window is null, and stores each value in Bounds.
 */
using System.Drawing;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class NativeWindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory) : IWindowBoundsTrackerFactory
{
    public IObservable<Rectangle?> Track(IWindowHandle value)
    {
        // Each call asks the factory for a new hook, so every tracked window gets its own event
        // source.
        return hookFactory
            .Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == value.Handle)
            .StartWithDefault()
            .Select(_ => UnsafeNative.RetrieveWindowRectangle(value.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new BoundsTracker(this);
    }

    private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly NativeWindowBoundsTrackerFactory parent;
        private IWindowHandle window;
        private Rectangle? bounds;

        public BoundsTracker(NativeWindowBoundsTrackerFactory parent)
        {
            this.parent = parent;
            // Switch drops the previous window's stream when Window changes, so late events from
            // an old window cannot overwrite Bounds; the subscription is added to Anchors.
            this.WhenAnyValue(x => x.Window)
                .Select(wnd =>
                    wnd == null
                        ? Observable.Return(default(Rectangle?))
                        : parent.Track(wnd))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(v => Bounds = v)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Reassigning the same window raises no notification, so the stream is not
                // rebuilt.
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
            // Only the subscription in the constructor writes Bounds.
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
}
