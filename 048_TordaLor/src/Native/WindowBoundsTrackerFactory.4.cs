/*
 * Turns window location-change events into a stream of window rectangles, and wraps that stream in
 * a bindable tracker object. Track hooks only EVENT_OBJECT_LOCATIONCHANGE, keeps events for the
 * given handle, and re-reads the rectangle for each one. The tracker watches its Window property,
 * switches to a fresh Track stream on each change, and publishes the results through Bounds.
 */
using System;
using System.Drawing;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory;

    public WindowBoundsTrackerFactory([NotNull] IFactory<IWinEventHookWrapper, WinEventHookArguments> eventHookFactory)
    {
        this.eventHookFactory = eventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Each Track call creates its own hook through the factory. The rectangle comes from the
        // window itself, not from the event, and DistinctUntilChanged drops repeats when several
        // events report the same bounds.
        return eventHookFactory
            .Create(
                new WinEventHookArguments
                {
                    Flags = 0,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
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

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory trackerFactory;

        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory trackerFactory)
        {
            this.trackerFactory = trackerFactory;
                
            // Switch abandons the previous window's stream whenever Window changes. A null Window
            // yields a single null, which clears Bounds.
            this
                .WhenAnyValue(x => x.Window)
                .Select(window => window != null ? trackerFactory.Track(window) : Observable.Return(default(Rectangle?)))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }

        public IWindowHandle? Window
        {
            get => window;
            set
            {
                // Assigning the same window again raises no change, so the stream is not rebuilt.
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
                // Without this check, repeated nulls or equal rectangles would raise redundant
                // notifications.
                if (Bounds == value)
                {
                    return;
                }
                
                bounds = value;
                RaisePropertyChanged(nameof(Bounds));
            }
        }
    }
}
