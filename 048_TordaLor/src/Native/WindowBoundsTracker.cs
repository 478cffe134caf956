/*
 * Turns location-change window events into a stream of screen rectangles for one window and keeps
 * a tracker's Bounds in step with its chosen Window. Track keeps only the hook events for the
 * given handle, reads the window rectangle for each one and drops repeats. The nested tracker
 * rebuilds that stream whenever Window changes and writes each rectangle into Bounds. A null
 * window gives null bounds. The subscription is added to Anchors.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> factory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // EventMin and EventMax are the same type, so the hook gets only location changes. The
        // Where then drops events raised for other windows.
        return factory
            .Create(
                new WinEventHookArguments
                {
                    Flags = 0,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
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
            
            // Switch drops the previous window's stream when Window changes, so a late rectangle
            // from an old handle cannot overwrite the new one's.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return(default(Rectangle?)) : factory.Track(x))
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
                // Setting the same window again neither raises a change nor restarts tracking.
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
                // Two nulls compare equal, so clearing the bounds twice raises one notification.
                if (Bounds == value)
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
