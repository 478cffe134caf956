/*
 * Produces observable streams of one window's screen rectangle. It hooks out-of-context
 * location-change events, keeps those for the given handle, and re-reads the rectangle on each
 * match. The factory also creates trackers, which expose a settable window and publish its bounds
 * as a property. Changing the window moves the tracker to a new stream, and a null window gives
 * null bounds.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive.Linq;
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
    
    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Each call creates its own event hook. StartWithDefault emits once immediately, so a
        // subscriber gets the current rectangle before the window ever moves. DistinctUntilChanged
        // suppresses events that leave the rectangle unchanged.
        return eventHookFactory.Create(new WinEventHookArguments
            {
                Flags = PInvoke.User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            })
            .WhenWindowEventTriggered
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
        private readonly WindowBoundsTrackerFactory owner;

        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;

            // Switch drops the previous window's stream whenever Window changes, so a late
            // rectangle from an old window cannot overwrite Bounds. The subscription is added to
            // Anchors.
            this
                .WhenAnyValue(x => x.Window)
                .Select(window => window == null ? Observable.Return(default(Rectangle?)) : owner.Track(window))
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
                // Setting an equal window raises no change notification, so no new stream is
                // started.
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
                // Nullable equality treats two nulls as equal, so repeated null bounds stay
                // silent.
                if (bounds.Equals(value))
                {
                    return;
                }
                
                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
