/*
 * Turns location-change events from an out-of-context WinEvent hook into a stream of window
 * rectangles, and wraps that stream in a bindable tracker. Track filters hook events to one window
 * handle, reads the current rectangle on each event and drops repeated values. The nested tracker
 * watches its Window property, switches to a fresh Track stream whenever it changes, and publishes
 * the latest rectangle through Bounds, with the subscription held in Anchors.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Windows.Forms;
using DynamicData;
using DynamicData.Annotations;
using PInvoke;
using TordaLor;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHook;

        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHook)
        {
            this.winEventHook = winEventHook;
        }

        /// <summary>
        /// The event payload is ignored by the Select, so the element inserted by StartWithDefault
        /// triggers an initial read before the window ever moves.
        /// </summary>
        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            // Each call to Track creates its own hook through the factory, and because EventMin
            // and EventMax are both the location-change type, no other event type arrives.
            return winEventHook.Create(new WinEventHookArguments()
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                }).WhenWindowEventTriggered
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
            private readonly WindowBoundsTrackerFactory factory;

            private IWindowHandle window;
            private Rectangle? bounds;

            public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
            {
                this.factory = factory;
                // When Window becomes null, Switch moves to a one-element stream of null, so
                // Bounds resets to null; switching also drops the previous window's stream so its
                // events stop updating Bounds.
                this.WhenAnyValue(x => x.Window)
                    .Select(windowHandle => windowHandle != null ? factory.Track(windowHandle) : Observable.Return<Rectangle?>(default))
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
                    // Assigning the same handle raises no change, so the pipeline keeps its
                    // current subscription instead of creating another hook.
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
                    // Nullable.Equals treats two nulls as equal and compares two rectangles by
                    // value.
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
