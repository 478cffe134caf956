/*
 * Turns a window handle into a stream of that window's screen rectangle, which is read again each
 * time an out-of-context location-change hook reports an event for that handle. The factory builds
 * the stream. The nested tracker holds a settable window, follows the stream of whichever window
 * is current, and copies the latest rectangle into a property that raises change notifications.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using static PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory;

        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory)
        {
            this.eventHookFactory = eventHookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            // Each call asks the injected factory for a new hook and keeps only events for this
            // handle. StartWithDefault reads the rectangle once right away, before any event
            // arrives. DistinctUntilChanged drops a rectangle equal to the one just before it.
            return eventHookFactory.Create(new WinEventHookArguments
                {
                    Flags = WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                })
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(x => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new WindowBoundsTracker(this);
        }

        private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackerFactory windowTracker;
            private IWindowHandle window;
            private Rectangle? bounds;

            public WindowBoundsTracker(WindowBoundsTrackerFactory windowTracker)
            {
                this.windowTracker = windowTracker;
                // Switch drops the old window's stream whenever Window changes, and a null window
                // gives one null Bounds. The subscription is added to Anchors so that it ends when
                // the tracker is disposed.
                this
                    .WhenAnyValue(x => x.Window)
                    .Select(x => x == null ? Observable.Return(default(Rectangle?)) : windowTracker.Track(x))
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
                    // Equal values return early, so no notification is raised for them.
                    if (bounds == value)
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
