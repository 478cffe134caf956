/*
 * Reports a window's screen rectangle as an observable stream that updates when the window is
 * moved or resized. Track hooks location-change window events, keeps only those for the given
 * handle and reads the window rectangle afresh each time. The nested tracker exposes a settable
 * Window and a read-only Bounds that follows whichever window is currently set.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using User32 = PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;
        
        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
        {
            this.hookFactory = hookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            // The hook is out of context and covers only location-change events; events for other
            // windows still arrive and are dropped by the handle filter. StartWithDefault makes
            // the rectangle be read once on subscribe, before any event. DistinctUntilChanged
            // drops events that leave the rectangle unchanged.
            return hookFactory.Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            }).WhenWindowEventTriggered
                .Where(eventData => eventData.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(eventData => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new WindowBoundsTracker(this);
        }

        private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackerFactory owner;
            private IWindowHandle window;
            private Rectangle? bounds;

            public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
            {
                this.owner = owner;

                // Switch drops the previous window's stream whenever Window changes. A null Window
                // yields a single null, so Bounds is cleared. The subscription is added to
                // Anchors, so it is released along with them.
                this
                    .WhenAnyValue(x => x.Window)
                    .Select(windowHandle => windowHandle == null ? Observable.Return<Rectangle?>(default) : owner.Track(windowHandle))
                    .Switch()
                    .DistinctUntilChanged()
                    .Subscribe(rectangle => Bounds = rectangle)
                    .AddTo(Anchors);
            }

            public IWindowHandle Window
            {
                get => window;
                set => RaiseAndSetIfChanged(ref window, value);
            }

            public Rectangle? Bounds
            {
                get => bounds;
                // Bounds is set only by the subscription in the constructor.
                private set => RaiseAndSetIfChanged(ref bounds, value);
            }
        }
    }
}
