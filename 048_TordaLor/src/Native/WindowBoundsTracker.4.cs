/*
 * Produces a stream of screen rectangles for one window and exposes it as a notifying property.
 * Track filters out-of-context location-change events down to one window handle, reads that
 * window's rectangle on each event, and suppresses repeats. Each tracker watches its Window
 * property and switches to a fresh Track stream whenever it changes. The tracker then copies each
 * result into Bounds.
 */
using System;
using System.Drawing;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
        {
            this.winEventHookFactory = winEventHookFactory;
        }

        /// <summary>
        /// Setting EventMin and EventMax to the same value limits the hook to location changes. The
        /// Select ignores the event itself and reads the current rectangle, so the starting value
        /// from StartWithDefault also yields a reading.
        /// </summary>
        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            return winEventHookFactory.Create(new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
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
            private readonly WindowBoundsTrackerFactory factory;
            private IWindowHandle window;
            private Rectangle? bounds;

            public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
            {
                this.factory = factory;
                
                // Switch drops the previous window's stream whenever Window changes, so only the
                // latest window can write Bounds.
                this
                    .WhenAnyValue(x => x.Window)
                    .Select(
                        x =>
                        {
                            // A null window emits one null, which clears Bounds instead of leaving
                            // the old window's rectangle.
                            if (x == null)
                            {
                                return Observable.Return<Rectangle?>(null);
                            }
                            
                            return factory.Track(x);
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
                    // Skipping equal assignments avoids a property notification that would make
                    // WhenAnyValue emit and re-hook the same window.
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
                    // Nullable.Equals treats two nulls as equal and compares rectangles by value.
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
