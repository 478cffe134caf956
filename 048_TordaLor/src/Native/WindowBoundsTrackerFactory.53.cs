/*
 * Turns Win32 location-change events into a stream of one window's screen rectangle, and wraps
 * that stream in a tracker whose properties raise change notifications. Track filters hook events
 * to the given handle, emits once right away, then re-reads the rectangle on each event and drops
 * repeats. The tracker follows its Window property, switches to a fresh Track stream whenever it
 * changes, and writes each result to Bounds.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor;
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

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Each Track call asks for its own hook, and the event range is the single location-change
        // type.
        return hookFactory.Create(new WinEventHookArguments
        {
            Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
        }).WhenWindowEventTriggered.Where((WinEventHookData data) => data.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select((WinEventHookData data) => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker, IDisposableReactiveObject, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly WindowBoundsTrackerFactory factory;

        private IWindowHandle window;

        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;
            // A null Window yields one null, clearing Bounds; Switch disposes the previous
            // window's stream so its late events cannot overwrite the new window's bounds.
            this.WhenAnyValue((WindowBoundsTracker x) => x.Window).Select((IWindowHandle handle) => (handle == null) ? Observable.Return<Rectangle?>(null) : this.factory.Track(handle))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(delegate(Rectangle? rect)
                {
                    Bounds = rect;
                })
                .AddTo(base.Anchors);
        }

        public IWindowHandle Window
        {
            get
            {
                return window;
            }
            set
            {
                if (!object.Equals(window, value))
                {
                    window = value;
                    RaisePropertyChanged("Window");
                }
            }
        }

        public Rectangle? Bounds
        {
            get
            {
                return bounds;
            }
            private set
            {
                // Nullable equality compares rectangles by value, so equal bounds raise no
                // notification.
                if (!Nullable.Equals(Bounds, value))
                {
                    bounds = value;
                    RaisePropertyChanged("Bounds");
                }
            }
        }
    }
}
