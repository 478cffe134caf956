/*
 * Turns Win32 location-change events into a stream of window rectangles and exposes that stream as
 * a bindable Bounds property. Track hooks EVENT_OBJECT_LOCATIONCHANGE out of context and keeps
 * only events for the given handle. On each such event it re-reads the rectangle and emits only
 * changed values. The nested tracker watches its Window property and switches to a fresh Track
 * stream whenever Window is reassigned, writing each result into Bounds. Its subscription is held
 * in Anchors.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventWrapperFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventWrapperFactory)
    {
        this.winEventWrapperFactory = winEventWrapperFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        var trackLocationChanges = winEventWrapperFactory.Create(new WinEventHookArguments
        {
            Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
        }).WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
            
        return trackLocationChanges;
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
            
            this
                .WhenAnyValue(x => x.Window)
                .Select(wnd => wnd == null ? Observable.Return<Rectangle?>(null) : factory.Track(wnd))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(bnds => Bounds = bnds)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Reassigning the same window raises no change notification, so the tracking
                // stream is not rebuilt.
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
                if (Bounds.Equals(value))
                {
                    return;
                }

                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
