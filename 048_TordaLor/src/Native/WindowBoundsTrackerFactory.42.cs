/*
 * Turns a window's move and resize notifications into a stream of its screen rectangle, and wraps
 * that stream in a tracker whose Window property chooses which window to follow. Track hooks
 * location-change events, keeps only those for one handle and reads the rectangle again on each.
 * The tracker's constructor watches Window, switches to a new Track stream whenever it changes and
 * writes each rectangle to Bounds, which is null while Window is null.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PInvoke;
using TordaLor.Native;
using ReactiveUI;
using Unity;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
        {
            this.winEventHookFactory = winEventHookFactory;
        }

        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            // Each call creates its own hook, and EventMin and EventMax are both the
            // location-change event, so only that event type arrives.
            return winEventHookFactory
                .Create(new WinEventHookArguments()
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                })
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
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

                this.WhenAnyValue(x => x.Window)
                    .Select(x => x == null ? Observable.Return<Rectangle?>(null) : factory.Track(x))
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
                    // Skipping equal values keeps WhenAnyValue from building a new hook for the
                    // same window.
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
                // Private, so only the constructor's subscription assigns it.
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
