/*
 * Turns a window handle into a stream of that window's screen rectangle by hooking location-change
 * events out of context, keeping only events for that handle, and reading the rectangle again on
 * each one. The nested tracker holds a settable window and republishes the latest rectangle as a
 * change-notifying Bounds property, switching streams whenever the window changes.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> windowEventTrackerFactory;

        public WindowBoundsTrackerFactory(
            IFactory<IWinEventHookWrapper, WinEventHookArguments> windowEventTrackerFactory)
        {
            this.windowEventTrackerFactory = windowEventTrackerFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
        {
            // EventMin and EventMax are equal, so the hook reports only location-change events,
            // and events from other windows are dropped by comparing handles.
            return windowEventTrackerFactory
                .Create(new WinEventHookArguments()
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,

                })
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == windowHandle.Handle)
                .StartWithDefault()
                .Select(x => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new WindowBoundsTracker(this);
        }

        private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackerFactory factory;
            private IWindowHandle window;
            private Rectangle? bounds;

            public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
            {
                this.factory = factory;

                // Switch unsubscribes from the previous window's stream when Window is reassigned,
                // so rectangles from the old window stop arriving. A null window produces a single
                // null Bounds value. The subscription is added to Anchors.
                this.WhenAnyValue(x => x.Window)
                    .Select(wnd => wnd == default(IWindowHandle) ? Observable.Return(default(Rectangle?)) : this.factory.Track(wnd))
                    .Switch()
                    .DistinctUntilChanged()
                    .Subscribe(val => Bounds = val)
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
}
