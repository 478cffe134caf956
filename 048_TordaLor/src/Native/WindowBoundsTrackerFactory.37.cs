/*
 * Turns Win32 location-change events into a stream of one window's screen rectangle, and wraps
 * that stream in a reactive object whose Bounds follows whichever window is assigned to it. Track
 * feeds the rectangle stream; each tracker subscribes to it from its constructor and keeps that
 * subscription in base.Anchors.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<System.Drawing.Rectangle?> Track(IWindowHandle windowHandle)
    {
        // Each Track call creates its own out-of-context hook for location changes of every
        // window, so the filter keeps only events for this handle. StartWithDefault emits one item
        // at subscription, so the rectangle is read at once, before any move. The event payload is
        // ignored: the rectangle is read again from the handle. DistinctUntilChanged skips events
        // that leave the rectangle unchanged.
        return hookFactory.Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            })
            .WhenWindowEventTriggered
            .Where((eventData) => eventData.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select((eventData) => (System.Drawing.Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTrackerFactory.WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker, IDisposableReactiveObject, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly WindowBoundsTrackerFactory factory;

        private IWindowHandle window;

        private System.Drawing.Rectangle? bounds;

        public IWindowHandle Window
        {
            get
            {
                return window;
            }

            set
            {
                if (object.Equals(window, value))
                {
                    return;
                }

                window = value;
                RaisePropertyChanged("Window");
            }
        }

        public System.Drawing.Rectangle? Bounds
        {
            get
            {
                return bounds;
            }

            private set
            {
                // Nullable.Equals treats two nulls, or two equal rectangles, as equal, so no
                // change notification is raised for them.
                if (Nullable.Equals(Bounds, value))
                {
                    return;
                }

                bounds = value;
                RaisePropertyChanged("Bounds");
            }
        }

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;

            // Switch drops the previous window's stream whenever Window changes. A null Window
            // yields a single null, which clears Bounds.
            this.WhenAnyValue((WindowBoundsTrackerFactory.WindowBoundsTracker x) => x.Window)
                .Select((windowHandle) =>
                    windowHandle != null
                        ? factory.Track(windowHandle)
                        : Observable.Return<System.Drawing.Rectangle?>(null))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe((rectangle) => Bounds = rectangle)
                .AddTo(base.Anchors);
        }
    }
}
