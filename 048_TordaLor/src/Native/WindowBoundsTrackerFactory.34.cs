/*
 * Turns Win32 location-change events into a stream of one window's rectangle, and wraps that
 * stream in a reactive object whose Bounds follows whichever Window is assigned. Track hooks
 * location changes out of context, keeps only events for the target handle and re-reads the
 * rectangle on each one. The tracker switches to a fresh Track stream whenever Window changes, and
 * its subscription lives in the object's anchors.
 */
using System;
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

    public IObservable<Nullable<System.Drawing.Rectangle>> Track(IWindowHandle window)
    {
        // Each call creates its own hook. StartWithDefault emits one item up front, so the current
        // rectangle is read at once instead of after the first move, and DistinctUntilChanged
        // drops events that leave the rectangle unchanged.
        return hookFactory.Create(new WinEventHookArguments
        {
            Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
        }).WhenWindowEventTriggered.Where((hookData) => hookData.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select((hookData) => (Nullable<System.Drawing.Rectangle>)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker, IDisposableReactiveObject, IDisposable
    {
        private readonly WindowBoundsTrackerFactory owner;

        private IWindowHandle window;

        private Nullable<System.Drawing.Rectangle> bounds;

        public IWindowHandle Window
        {
            get
            {
                return window;
            }
            set
            {
                if (!Equals(window, value))
                {
                    window = value;
                    RaisePropertyChanged("Window");
                }
            }
        }

        public Nullable<System.Drawing.Rectangle> Bounds
        {
            get
            {
                return bounds;
            }
            private set
            {
                // Nullable equality treats two nulls as equal, so clearing an already empty Bounds
                // raises no change.
                if (!(Bounds == value))
                {
                    bounds = value;
                    RaisePropertyChanged("Bounds");
                }
            }
        }

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;
            // Switch drops the previous window's stream when Window changes, and a null Window
            // publishes null Bounds instead of keeping the last rectangle.
            this.WhenAnyValue((WindowBoundsTracker x) => x.Window).Select(delegate (IWindowHandle x)
            {
                return (x != null) ? owner.Track(x) : Observable.Return<Nullable<System.Drawing.Rectangle>>((Nullable<System.Drawing.Rectangle>)null);
            }).Switch()
                .DistinctUntilChanged()
                .Subscribe(delegate (Nullable<System.Drawing.Rectangle> x)
                {
                    // The setter is private, so this subscription is the only writer of Bounds.
                    Bounds = x;
                })
                .AddTo(base.Anchors);
        }
    }
}
