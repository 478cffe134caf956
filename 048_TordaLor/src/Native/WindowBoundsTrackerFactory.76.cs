/*
 * Turns a window handle into a stream of its screen rectangle, which is re-read on each
 * location-change event for that handle. It also wraps that stream in a reactive object whose
 * Bounds follows whichever Window is currently set. The tracker subscribes in its constructor and
 * adds that subscription to Anchors.
 */
using System;
using System.Drawing;
using System.Reactive.Disposables;
using System.Reactive.Linq;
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
    /// Each call creates its own hook through the factory. StartWithDefault seeds the pipeline so
    /// the rectangle is read once on subscription, before any event arrives. DistinctUntilChanged
    /// drops events that leave the rectangle the same.
    /// </summary>
    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // Hooks EVENT_OBJECT_LOCATIONCHANGE, so the rectangle is read whenever the window moves or
        // resizes, by the user or programmatically. The hook is out of context and reports events for all
        // windows, so it is filtered down to the tracked handle.
        return eventHookFactory
            .Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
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
        private readonly WindowBoundsTrackerFactory parent;

        public WindowBoundsTracker(WindowBoundsTrackerFactory parent)
        {
            this.parent = parent;
            // Switch disposes the previous window's stream when Window changes, so only the latest
            // window feeds Bounds. A null Window yields one null Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(window => window == null ? Observable.Return<Rectangle?>(null) : parent.Track(window))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }
        
        private IWindowHandle window;
        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Setting an equal handle returns early, so WhenAnyValue does not restart tracking
                // for the same window.
                if (Equals(window, value))
                {
                    return;
                }
                window = value;
                RaisePropertyChanged(nameof(Window));
            }
        }

        private Rectangle? bounds;
        public Rectangle? Bounds
        {
            get => bounds;
            private set
            {
                // Equal rectangles are ignored, so listeners only hear actual changes.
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
