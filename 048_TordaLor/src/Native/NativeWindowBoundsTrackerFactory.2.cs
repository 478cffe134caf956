/*
 * Reports a window's screen rectangle as an observable that refreshes on location-change window
 * events. Track hooks EVENT_OBJECT_LOCATIONCHANGE out of context, keeps only events for the given
 * handle, and reads the rectangle again on each one, suppressing repeats. CreateTracker returns a
 * stateful tracker whose settable Window drives a Track subscription that writes its results into
 * Bounds.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class NativeWindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> eventObserverFactory;

    public NativeWindowBoundsTrackerFactory(
        IFactory<IWinEventHookWrapper, WinEventHookArguments> eventObserverFactory)
    {
        this.eventObserverFactory = eventObserverFactory;
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly NativeWindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(NativeWindowBoundsTrackerFactory owner)
        {
            this.owner = owner;
            // Switch drops the previous window's stream when Window changes, so an old handle can
            // no longer overwrite Bounds. A null window yields a single null. The subscription is
            // registered in Anchors.
            this.WhenAnyValue(x => x.Window)
                .Select(handle => handle is null ? Observable.Return<Rectangle?>(null) : owner.Track(handle))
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
                // Assigning the same handle again raises no change notification, so the pipeline
                // does not call Track again.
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
                if (Equals(Bounds, value))
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged();
            }
        }
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Each call builds its own hook wrapper through the factory.
        return eventObserverFactory
            .Create(new WinEventHookArguments
            {
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            }).WhenWindowEventTriggered.Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }
}
