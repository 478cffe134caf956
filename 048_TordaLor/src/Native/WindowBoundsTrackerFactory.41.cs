/*
 * Turns a window handle into a stream of that window's screen rectangle, re-read whenever a
 * location-change WinEvent is reported for it. Track builds that stream from a hook requested from
 * the injected factory. The nested tracker watches its own Window property, switches to a fresh
 * Track stream whenever it changes, and copies each new rectangle into Bounds.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

        public WindowBoundsTrackerFactory(
            IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
        {
            this.winEventHookFactory = winEventHookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
        {
            // Each Track call asks the factory for its own hook; events for other handles are
            // dropped, and DistinctUntilChanged suppresses events that leave the rectangle
            // unchanged.
            return winEventHookFactory.Create( 
                    new WinEventHookArguments
                    {
                        EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                        EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                        Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    }).WhenWindowEventTriggered
                .Where(x => x.WindowHandle == windowHandle.Handle)
                .StartWithDefault()
                .Select(_ => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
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
                
                // Switch abandons the previous window's stream when Window changes, so late
                // updates from the old window never overwrite Bounds; a null window yields a
                // single null bound. The subscription is kept in Anchors.
                this.WhenAnyValue(x => x.Window)
                    .Select(wnd => wnd == null ? Observable.Return<Rectangle?>(default) : this.factory.Track(wnd))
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
                    // The static Equals tolerates null on either side, and assigning the same
                    // window raises nothing, so no new Track stream is started.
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
                    // Nullable equality treats two nulls as equal, so repeated null bounds raise
                    // no change notification.
                    if (Bounds == value)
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
