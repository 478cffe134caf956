/*
 * Turns window location-change events into a stream of rectangles for one window handle, and wraps
 * that stream in a tracker whose Bounds follows whatever Window is assigned. Track asks the
 * injected factory for a hook wrapper on each call and filters its events to the target handle.
 * Each tracker subscribes in its constructor, switches to a new Track stream whenever Window
 * changes, and ties the subscription to Anchors.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Collections.Concurrent;
using DynamicData;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> boundsTrackerFactory;
    
    public WindowBoundsTrackerFactory(
        IFactory<IWinEventHookWrapper, WinEventHookArguments> boundsTrackerFactory)
    {
        this.boundsTrackerFactory = boundsTrackerFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle target)
    {
        // Min and max are the same event type, so only location changes are hooked. Whatever
        // reaches Select is ignored and replaced by a fresh read of the window rectangle.
        // DistinctUntilChanged then drops events that leave the rectangle the same.
        return boundsTrackerFactory
            .Create(new WinEventHookArguments
            {
                Flags = 0,
                EventMin = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == target.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(target.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }
    
    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory parent;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory parent)
        {
            this.parent = parent;

            // When Window changes, Switch drops the old handle's stream, so late events from a
            // previous window can't overwrite Bounds. A null Window emits a single null, which
            // clears Bounds.
            Observable.DistinctUntilChanged(
                    Observable.Switch(
                        Observable.Select(
                            this.WhenAnyValue(x => x.Window),
                            x =>
                            {
                                if (x == null)
                                {
                                    return Observable.Return((Rectangle?)null);
                                }

                                return parent.Track(x);
                            })))
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }
        
        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Skipping equal values avoids a redundant notification, which would otherwise
                // restart tracking for the same handle.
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
                // Nullable.Equals compares both presence and value, so null to null is skipped,
                // while a rectangle changing to null still notifies.
                if (Nullable.Equals(bounds, value))
                {
                    return;
                }

                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
