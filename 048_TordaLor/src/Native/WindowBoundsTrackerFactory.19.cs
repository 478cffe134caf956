/*
 * Reports the screen rectangle of a chosen window as an observable that updates whenever the
 * window moves or resizes. Track listens for location-change window events, keeps only those for
 * the given handle, and re-reads the window rectangle on each one. The nested tracker takes a
 * settable Window, switches to a new Track stream whenever it changes, and exposes the latest
 * rectangle as the Bounds property.
 */
using System;
using System.Diagnostics;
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
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
        {
            this.hookFactory = hookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            // The hook watches only the location-change event, so EventMin and EventMax are the
            // same value.
            return hookFactory.Create(new WinEventHookArguments()
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                })
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(x => new Rectangle?(UnsafeNative.RetrieveWindowRectangle(window.Handle)))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new BoundsTracker(this);
        }

        private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackerFactory factory;

            private IWindowHandle window;
            private Rectangle? bounds;

            public BoundsTracker(WindowBoundsTrackerFactory factory)
            {
                this.factory = factory;

                // Switch drops the previous window's stream when Window changes. A null window
                // yields a single null bounds, so Bounds clears instead of keeping the old
                // rectangle.
                this.WhenAnyValue(x => x.Window)
                    .Select(window =>
                    {
                        if (window == null)
                        {
                            return Observable.Return(default(Rectangle?));
                        }

                        return factory.Track(window);
                    })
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
                    // Nullable comparison: two nulls are equal, and null never equals a rectangle,
                    // so clearing raises a change.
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
