/*
 * Produces streams of a window's screen rectangle by listening for location-change window events
 * and re-reading the rectangle after each one, plus trackers that expose such a stream as a
 * bindable Bounds property. Track creates a hook through the injected factory and keeps only
 * events for the given handle. A tracker watches its own Window property and moves to a fresh
 * Track stream whenever Window changes, writing the results into Bounds. Its subscription is added
 * to Anchors, so disposing the tracker ends it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData.Binding;
using PInvoke;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using ReactiveUI;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> windowEventHookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> windowEventHookFactory)
    {
        this.windowEventHookFactory = windowEventHookFactory;
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject,
        IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory factory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Skipping equal handles stops a repeated assignment from raising a change
                // notification and restarting the Track subscription.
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
                if (Bounds == value)
                {
                    return;
                }

                bounds = value;
                RaisePropertyChanged(nameof(Bounds));
            }
        }

        public WindowBoundsTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;
            // Switch drops the previous window's stream whenever Window changes; a null Window
            // yields one null Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(window => window == null ? Observable.Return(default(Rectangle?)) : factory.Track(window))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // StartWithDefault seeds the stream, so the rectangle is read once at subscription before
        // any event arrives.
        return windowEventHookFactory
            .Create(new WinEventHookArguments
            {
                Flags = WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }
}
