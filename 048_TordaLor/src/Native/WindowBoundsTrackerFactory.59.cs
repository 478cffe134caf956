/*
 * Turns native window location-change events into a stream of window rectangles, and wraps that
 * stream in a bindable tracker object. Track hooks EVENT_OBJECT_LOCATIONCHANGE out of context,
 * keeps only events for one handle, and reads that window's rectangle for each. The nested tracker
 * watches its Window property, switches to a new Track stream when it changes, and publishes the
 * latest rectangle through Bounds, or null when no window is set.
 */
using System;
using System.Drawing;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData.Annotations;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory;

    public WindowBoundsTrackerFactory([NotNull] IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory)
    {
        this.winEventHookWrapperFactory = winEventHookWrapperFactory;
    }

    /// <summary>
    /// Each call creates its own hook. StartWithDefault emits one value first, so the rectangle is
    /// read as soon as the stream is subscribed, before the window moves.
    /// </summary>
    public IObservable<Rectangle?> Track([NotNull] IWindowHandle window)
    {
        return winEventHookWrapperFactory
            .Create(new WinEventHookArguments { Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT, EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE, EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new BoundsTracker(this);
    }

    private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public BoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;
            // Switch drops the previous window's stream when Window changes, so late events from
            // an old window cannot overwrite Bounds.
            this
                .WhenAnyValue(x => x.Window)
                .Select(x => x != null ? owner.Track(x) : Observable.Return((Rectangle?)null))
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
                // Setting the same window again raises no change, so the Track stream is not
                // rebuilt.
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
