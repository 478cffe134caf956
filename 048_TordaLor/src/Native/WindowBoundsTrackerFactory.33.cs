/*
 * Turns Win32 location-change events into a stream of a window's screen rectangle, and provides a
 * tracker whose Bounds follows whichever window is assigned to it. Track hooks
 * EVENT_OBJECT_LOCATIONCHANGE out of context, keeps only events for the given handle, emits an
 * initial reading, re-reads the rectangle on each event and drops repeats. The tracker switches to
 * a new Track stream whenever Window changes and publishes null while no window is set.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Bindings;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    [NotNull] private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventFactory;

    public WindowBoundsTrackerFactory([NotNull] IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventFactory)
    {
        this.winEventFactory = winEventFactory;
    }

    /// <summary>
    /// Each call asks the factory for a new hook wrapper; StartWithDefault gives subscribers a
    /// first rectangle without waiting for the window to move.
    /// </summary>
    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        return winEventFactory
            .Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(data => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        [NotNull]
        private readonly WindowBoundsTrackerFactory factory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker([NotNull] WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;
            this
                .WhenAnyValue(x => x.Window)
                .Select(x => x != null ? factory.Track(x) : Observable.Return(default(Rectangle?)))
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
                // Assigning the same handle raises no change notification, so the current tracking
                // stream is kept.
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
