/*
 * Produces trackers that report a window's screen rectangle and keep it current as the window
 * moves or resizes. Track asks the injected hook factory for an out-of-context location-change
 * WinEvent hook and keeps events for the given handle. It reads the rectangle at the start and
 * after each matching event, and drops repeated values. Each tracker watches its Window property,
 * switches to a fresh Track stream whenever it changes, and publishes the results to Bounds with
 * change notifications. That subscription is held in the tracker's Anchors.
 */
using System;
using System.Drawing;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class NativeWindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookWrapper;

    public NativeWindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookWrapper)
    {
        this.winEventHookWrapper = winEventHookWrapper;
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    /// <summary>
    /// Each call requests a new hook from the factory, so every tracked window gets its own hook.
    /// </summary>
    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        return winEventHookWrapper
            .Create(new WinEventHookArguments
            {
                Flags = WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly NativeWindowBoundsTrackerFactory factory;
        private IWindowHandle window;

        [CanBeNull]
        private Rectangle? bounds;

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Assigning the same handle again raises no notification and leaves the current
                // subscription in place.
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
            get
            {
                return bounds;
            }
            private set
            {
                if (Equals(Bounds, value))
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged(nameof(Bounds));
            }
        }

        public WindowBoundsTracker(NativeWindowBoundsTrackerFactory factory)
        {
            this.factory = factory;
            // Switch drops the previous window's stream when Window changes, so only the latest
            // window's rectangle reaches Bounds. A null window yields a single null, which clears
            // Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return((Rectangle?)null) : factory.Track(x))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }
    }
}
