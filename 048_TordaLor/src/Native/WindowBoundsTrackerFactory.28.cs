/*
 * Turns Win32 location-change events into a stream of a window's screen rectangle. Track hooks
 * EVENT_OBJECT_LOCATIONCHANGE out of context and keeps only events for the given handle. It reads
 * the rectangle once right away and again on each event. CreateTracker returns an object whose
 * settable Window drives that stream and mirrors the latest rectangle into Bounds.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory)
    {
        this.eventHookFactory = eventHookFactory;
    }

    /// <summary>
    /// Each call asks the factory for a new hook. StartWithDefault gives a first reading before any
    /// event fires. DistinctUntilChanged drops a reading equal to the previous one, such as when a
    /// location event leaves the bounds the same.
    /// </summary>
    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        return eventHookFactory
            .Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new BoundsTracker(this);
    }

    private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory parent;
        private IWindowHandle window;
        private Rectangle? bounds;

        public BoundsTracker(WindowBoundsTrackerFactory parent)
        {
            this.parent = parent;

            // Switch leaves the old window's stream whenever Window changes, so stale events never
            // overwrite Bounds. A null Window yields a null Bounds. The subscription is added to
            // Anchors, tying its lifetime to this tracker.
            this
                .WhenAnyValue(x => x.Window)
                .Select(
                    window => window == null
                        ? Observable.Return<Rectangle?>(default)
                        : parent.Track(window))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(newBounds => Bounds = newBounds)
                .AddTo(Anchors);
        }

        [CanBeNull]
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

        [CanBeNull]
        public Rectangle? Bounds
        {
            get => bounds;
            private set
            {
                // Unchanged values, including null to null, raise no change notification.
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
