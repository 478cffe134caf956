/*
 * Turns a window handle into a stream of its screen rectangle. An out-of-context WinEvent hook
 * reports location changes, events for other windows are filtered out, and each remaining event
 * re-reads the rectangle. The nested tracker exposes the latest rectangle as a bindable property
 * and resubscribes whenever its Window changes.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using TordaLor.Services;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory;
    
    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory)
    {
        this.eventHookFactory = eventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        var hook = eventHookFactory.Create(new WinEventHookArguments
        {
            Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
        });
        // The Select ignores the event's value, so the item StartWithDefault inserts also triggers
        // a read. DistinctUntilChanged drops events that leave the rectangle unchanged.
        return hook.WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory parent;
        private IWindowHandle window;
        private Rectangle? bounds;
            
        public WindowBoundsTracker(WindowBoundsTrackerFactory parent)
        {
            this.parent = parent;
            // Switch unsubscribes from the previous window's stream when Window changes, and a
            // null window yields a single null Bounds. The subscription is added to Anchors, so it
            // ends when the tracker is disposed.
            this.WhenAnyValue(x => x.Window)
                .Select(w => w == null ? Observable.Return(default(Rectangle?)) : parent.Track(w))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set => this.RaiseAndSetIfChanged(ref window, value);
        }
        
        public Rectangle? Bounds
        {
            get => bounds;
            private set => this.RaiseAndSetIfChanged(ref bounds, value);
        }
    }
}
