/*
 * Turns a window handle into a stream of that window's screen rectangle, re-read whenever a
 * location-change event fires for it. Track builds one hook-backed stream per handle. The nested
 * tracker follows its settable Window property, switches to a fresh Track stream on each change,
 * and publishes the latest rectangle through Bounds. A null window yields null bounds, and the
 * subscription is held in the tracker's Anchors.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using PInvoke;
using TordaLor;
using TordaLor.Native;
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

    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // The out-of-context hook covers location changes only, and events are filtered to this
        // handle. StartWithDefault emits once up front, so the rectangle is read immediately
        // rather than after the first move. DistinctUntilChanged drops events that leave the
        // rectangle unchanged.
        return eventHookFactory
            .Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            }).WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new TordaLor.Native.WindowBoundsTrackerFactory.WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly TordaLor.Native.WindowBoundsTrackerFactory windowBoundsTrackerFactory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(TordaLor.Native.WindowBoundsTrackerFactory windowBoundsTrackerFactory)
        {
            this.windowBoundsTrackerFactory = windowBoundsTrackerFactory;
            // Switch drops the previous window's stream whenever Window changes, so a late
            // rectangle from an old window never overwrites the bounds of the new one.
            this.WhenAnyValue(x => x.Window).Select(handle => handle == null ? Observable.Return<Rectangle?>(null) : windowBoundsTrackerFactory.Track(handle)).Switch().DistinctUntilChanged().Subscribe(rect => Bounds = rect).AddTo(base.Anchors);
        }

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

        public Rectangle? Bounds
        {
            get
            {
                return bounds;
            }
            private set
            {
                // Nullable equality means null-to-null or an identical rectangle raises no change
                // notification.
                if (Bounds.Equals(value))
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged("Bounds");
            }
        }
    }
}
