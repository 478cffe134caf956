/*
 * Turns window location-change events into a stream of one window's screen rectangle, and offers
 * trackers whose target window can be swapped at runtime. Track requests an out-of-context hook
 * wrapper limited to EVENT_OBJECT_LOCATIONCHANGE, keeps only events for the given handle and
 * re-reads the rectangle for each one. CreateTracker returns a reactive object that follows Window
 * and publishes the latest rectangle through Bounds.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using PInvoke;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    /// <summary>
    ///     WindowBoundsTracker which is able to re-bind watcher to an entirely different window
    /// </summary>
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

        public WindowBoundsTrackerFactory(
            Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
        {
            this.winEventHookFactory = winEventHookFactory;
        }

        /// <summary>
        /// Each call asks the factory for a new hook wrapper. Events are not trusted to carry the
        /// bounds, so the rectangle is re-read each time. DistinctUntilChanged drops readings equal
        /// to the previous one.
        /// </summary>
        public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
        {
            return winEventHookFactory.Create(new WinEventHookArguments
                    {
                        Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                        EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                        EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                    }).WhenWindowEventTriggered.Where(x => x.WindowHandle == windowHandle.Handle)
                    .StartWithDefault()
                    .Select(_ => new Rectangle?(UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle)))
                    .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new WindowBoundsTracker(this);
        }

        private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackerFactory windowBoundsTrackerFactory;
            private IWindowHandle window;
            private Rectangle? bounds;

            public WindowBoundsTracker(WindowBoundsTrackerFactory windowBoundsTrackerFactory)
            {
                this.windowBoundsTrackerFactory = windowBoundsTrackerFactory;

                var self = this;
                // Switch drops the previous window's stream when Window changes, so stale events
                // never overwrite Bounds. A null window emits a single null, which clears Bounds.
                // The subscription is tied to Anchors, so it lives as long as the tracker.
                this.WhenAnyValue(x => x.Window)
                    .Select(x => x == null ? Observable.Return<Rectangle?>(null) : windowBoundsTrackerFactory.Track(x))
                    .Switch()
                    .DistinctUntilChanged()
                    .Subscribe(x => self.Bounds = x)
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
                    RaisePropertyChanged(nameof(Window));
                }
            }

            public Rectangle? Bounds
            {
                get => bounds;
                private set
                {
                    // Nullable.Equals treats two nulls as equal, so clearing an already empty
                    // Bounds raises no notification.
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
