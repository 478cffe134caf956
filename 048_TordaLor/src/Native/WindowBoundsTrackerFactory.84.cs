/*
 * Turns a window's position changes into a stream of its screen rectangles, and offers trackers
 * that expose that stream as a bindable property. Track hooks out-of-context location-change
 * events, keeps only those for the given handle, and reads the rectangle again on each one. A
 * tracker watches its Window property, switches to that window's stream, and writes each result
 * into Bounds.
 */
using System;
using System.ComponentModel;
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

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // EventMin and EventMax are equal, so the hook covers only location-change events. The
        // rectangle is read from the handle on every event and on the initial item; repeated
        // identical rectangles are dropped.
        return hookFactory.Create(
                new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                })
            .WhenWindowEventTriggered
            .Where(hookData => hookData.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(hookData => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker, IDisposableReactiveObject, IDisposable, INotifyPropertyChanged
    {
        private readonly WindowBoundsTrackerFactory factory;

        private IWindowHandle window;

        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;
            // Switch drops the previous window's stream whenever Window changes. A null window
            // yields a single null, which clears Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x != null ? factory.Track(x) : Observable.Return((Rectangle?)null))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get
            {
                return window;
            }
            set
            {
                // Assigning the same window raises no change, so the hook stream is not rebuilt.
                if (!Equals(window, value))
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
                // Lifted equality treats two nulls as equal, so clearing an already empty Bounds
                // raises nothing.
                if (!(Bounds == value))
                {
                    bounds = value;
                    RaisePropertyChanged("Bounds");
                }
            }
        }
    }
}
