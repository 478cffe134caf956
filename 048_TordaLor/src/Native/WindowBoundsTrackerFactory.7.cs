/*
 * Turns a window handle into a stream of that window's screen rectangle and exposes the latest
 * value as a property. Track filters location-change events from the injected hook factory down to
 * one handle, and re-reads the rectangle for each one. The nested tracker switches to a new Track
 * stream whenever Window is reassigned, or to a single null when Window is null, and writes each
 * result into Bounds.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory;

    public WindowBoundsTrackerFactory(TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory)
    {
        this.eventHookFactory = eventHookFactory;
    }

    public IObservable<System.Nullable<System.Drawing.Rectangle>> Track(IWindowHandle window)
    {
        var eventHook = eventHookFactory.Create(new WinEventHookArguments
        {
            EventMin = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            Flags = PInvoke.User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
        });
        // The event payload is ignored: each matching event only triggers a fresh rectangle read.
        // DistinctUntilChanged drops a reading equal to the previous one, such as a location event
        // that leaves the rectangle unchanged.
        return (
            from e in eventHook.WhenWindowEventTriggered.Where(x => x.WindowHandle == window.Handle).StartWithDefault()
            select UnsafeNative.RetrieveWindowRectangle(window.Handle) into bounds 
            select bounds as System.Nullable<System.Drawing.Rectangle>).DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory parent;
        private IWindowHandle window;
        private System.Nullable<System.Drawing.Rectangle> bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory parent)
        {
            // Switch drops the previous window's stream when Window changes, so only the current
            // window feeds Bounds. The subscription is added to Anchors.
            this.parent = parent;
            (from w in this.WhenAnyValue(x => x.Window)
                select w != null ? parent.Track(w) : System.Reactive.Linq.Observable.Return(default(Rectangle?)))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x).AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Assigning the same handle again raises no notification, so the tracker does not
                // resubscribe.
                if (Equals(window, value)) 
                    return;

                window = value;
                RaisePropertyChanged();
            }
        }

        public System.Nullable<System.Drawing.Rectangle> Bounds
        {
            get => bounds;
            private set
            {
                // An unchanged rectangle raises no property notification.
                if (Bounds == value) 
                    return;

                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
