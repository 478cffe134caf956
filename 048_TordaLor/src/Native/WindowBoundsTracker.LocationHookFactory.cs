/*
 * Turns a window handle into a stream of its screen rectangle, updated on location-change window
 * events. Track hooks those events out of context, keeps only the ones for the given handle, and
 * adds a starting element so a rectangle is read right away. Repeated rectangles are dropped.
 * CreateTracker wraps this in an object whose Bounds follows whatever Window is currently set, and
 * is null when none is.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory) : IWindowBoundsTrackerFactory
{
    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        return winEventHookFactory.Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(x => UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
            .DistinctUntilChanged();
    }
    
    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }
    
    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return((Rectangle?)null) : owner.Track(x))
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
                if (Nullable.Equals(Bounds, value))
                {
                    return;
                }

                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
