/*
 * Publishes a window's screen rectangle as an observable that updates when Windows reports a
 * location change. Track hooks EVENT_OBJECT_LOCATIONCHANGE, keeps events for the given handle,
 * re-reads the rectangle and drops repeats. CreateTracker returns a tracker whose Window property
 * drives Track and whose Bounds holds the latest result. The subscription is added to Anchors, so
 * its lifetime follows the tracker's disposal.
 */
using System;
using System.Drawing;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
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

        /// <summary>
        /// Each call creates its own hook through the factory, so each subscriber gets a separate
        /// event source.
        /// </summary>
        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            return winEventHookFactory
                .Create(new WinEventHookArguments
                {
                    Flags = 0,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                })
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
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

                this
                    .WhenAnyValue(x => x.Window)
                    .Select(targetWindow =>
                    {
                        // A null window maps to a single null, which clears Bounds instead of
                        // keeping the previous window's rectangle.
                        if (targetWindow == null)
                        {
                            return Observable.Return<Rectangle?>(default);
                        }

                        // Switch below drops the previous window's stream when Window changes, so
                        // its late events cannot overwrite Bounds.
                        return owner.Track(targetWindow);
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
                    // Assigning the same window raises no change notification, so tracking is not
                    // restarted.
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
                    if (Equals(Bounds, value))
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
