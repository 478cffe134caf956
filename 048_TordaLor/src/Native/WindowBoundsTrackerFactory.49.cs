/*
 * Reports a window's on-screen rectangle as an observable stream that updates when the window
 * moves or resizes. Track builds a location-change hook for one handle and re-reads the rectangle
 * on each matching event. BoundsTracker wraps this in a property: setting Window switches the
 * subscription to that handle, and each new rectangle is stored in Bounds.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    /// <summary>
    /// Each call creates its own hook through the factory, so every tracked window gets a separate
    /// hook. Events for other handles are filtered out.
    /// </summary>
    public IObservable<Rectangle?> Track(IWindowHandle wd)
    {
        return winEventHookFactory.Create(
                new WinEventHookArguments
                {
                    Flags = WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == wd.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(wd.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new BoundsTracker(this);
    }

    private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory windowTracker;
        private IWindowHandle window;
        private Rectangle? bounds;

        public BoundsTracker(WindowBoundsTrackerFactory windowTracker)
        {
            this.windowTracker = windowTracker;

            // Switch drops the previous window's stream whenever Window changes. A null window
            // emits one null, which clears Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(
                    hwnd =>
                    {
                        if (hwnd is null)
                        {
                            return Observable.Return(default(Rectangle?));
                        }

                        return windowTracker.Track(hwnd!);
                    })
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(rect => Bounds = rect)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // This guard stops a same-handle assignment from raising a notification that would
                // rebuild the hook.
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
                // Nullable.Equals treats two nulls as equal and compares rectangle values
                // otherwise.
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
