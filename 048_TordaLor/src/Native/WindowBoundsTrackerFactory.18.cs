/*
 * Turns window location-change events into a stream of a window's screen rectangle, and offers
 * tracker objects whose Bounds follows whichever Window is assigned. Track hooks
 * EVENT_OBJECT_LOCATIONCHANGE through the injected hook factory, keeps events for the given handle
 * and re-reads the rectangle on each one. WindowTracker moves to a fresh Track stream whenever
 * Window changes and yields null for a null Window.
 */
namespace TordaLor.Native;

using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive.Linq;
using ReactiveUI;
using PInvoke;
using TordaLor;
using TordaLor.Prism;
using TordaLor.Scaffolding;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        return winEventHookFactory
            .Create(new WinEventHookArguments { EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE, EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE })
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowTracker(this);
    }
    
    private sealed class WindowTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory factory;

        public WindowTracker(WindowBoundsTrackerFactory factory)
        {
            this.factory = factory;

            this.WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return((Rectangle?)null) : factory.Track(x))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }

        private IWindowHandle window;

        public IWindowHandle Window
        {
            get => window;
            set => this.RaiseAndSetIfChanged(ref window, value);
        }

        private Rectangle? bounds;

        public Rectangle? Bounds
        {
            get => bounds;
            private set => this.RaiseAndSetIfChanged(ref bounds, value);
        }
    }
}
