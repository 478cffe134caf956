/*
 * Turns window location-change events into a stream of window rectangles. Track gets a
 * location-change hook from the injected factory, keeps only events for one handle and seeds the
 * stream so the rectangle is read once immediately. It then re-reads the rectangle on each event.
 * CreateTracker returns an object whose Window changes switch it to a new Track stream, publishing
 * the latest rectangle through Bounds.
 */
using System;
using System.Drawing;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

        public WindowBoundsTrackerFactory([NotNull] IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
        {
            this.winEventHookFactory = winEventHookFactory;
        }

        /// <summary>
        /// Each call creates its own hook through the factory. StartWithDefault yields the first
        /// rectangle before any event arrives, and DistinctUntilChanged drops moves that leave the
        /// rectangle unchanged.
        /// </summary>
        public IObservable<Rectangle?> Track(IWindowHandle hwnd)
        {
            return winEventHookFactory
                .Create(new WinEventHookArguments
                 {
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    Flags = default(User32.WindowsEventHookFlags)
                })
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == hwnd.Handle)
                .StartWithDefault()
                .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(hwnd.Handle))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new WindowBoundsTracker(this);
        }

        private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackerFactory trackerFactory;
            private IWindowHandle hwnd;
            private Rectangle? bounds;

            public WindowBoundsTracker(WindowBoundsTrackerFactory trackerFactory)
            {
                this.trackerFactory = trackerFactory;

                {
                    // Switch drops the previous window's stream when Window changes, so its
                    // rectangles never reach Bounds. A null Window yields a single null. Adding
                    // the subscription to Anchors ends it when the tracker is disposed.
                    this.WhenAnyValue(x => x.Window)
                        .Select(x => x == null ? Observable.Return(default(Rectangle?)) : trackerFactory.Track(x))
                        .Switch()
                        .DistinctUntilChanged()
                        .Subscribe(x => Bounds = x)
                        .AddTo(base.Anchors);
                }
            }

            [CanBeNull]
            public IWindowHandle Window
            {
                get => hwnd;
                set
                {
                    // Reassigning the same handle raises no notification, so the tracking stream
                    // is not rebuilt.
                    if (Equals(hwnd, value))
                    {
                        return;
                    }
                    hwnd = value;
                    RaisePropertyChanged(nameof(Window));
                }
            }

            public Rectangle? Bounds
            {
                get => bounds;
                // Only the constructor's subscription writes Bounds.
                private set
                {
                    if (Nullable.Equals(Bounds, value))
                    {
                        return;
                    }
                    bounds = value;
                    RaisePropertyChanged(nameof(Bounds));
                }
            }
        }
    }
}
