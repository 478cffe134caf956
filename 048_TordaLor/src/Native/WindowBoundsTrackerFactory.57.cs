/*
 * Turns Windows location-change events into a stream of one window's screen rectangle, and wraps
 * that stream in a disposable tracker whose target window can be swapped. Track asks the injected
 * factory for an out-of-context hook, keeps the events for the target handle and reads the
 * rectangle again each time. Each tracker re-subscribes to Track whenever Window changes and
 * publishes the latest rectangle as Bounds.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using PInvoke;
using TordaLor.Native.Interop;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> windowsEventWrapperFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> windowsEventWrapperFactory)
    {
        this.windowsEventWrapperFactory = windowsEventWrapperFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle targetWindow)
    {
        // EventMin and EventMax are equal, so only location changes are hooked. The hook still
        // reports them for other windows, which is why the handle filter follows.
        return windowsEventWrapperFactory
            .Create(
                new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                }
            )
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == targetWindow.Handle)
            .StartWithDefault()
            .Select(x => new Rectangle?(UnsafeNative.RetrieveWindowRectangle(targetWindow.Handle)))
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

            // A null Window gives a single null Bounds. Switch ends the previous window's Track
            // subscription, so only the current window feeds Bounds until Anchors is disposed.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return((Rectangle?) null) : owner.Track(x))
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
                // Equal rectangles, or both null, raise no change notification.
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
