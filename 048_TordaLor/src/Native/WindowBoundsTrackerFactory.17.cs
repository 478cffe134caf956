/*
 * Turns location-change window events into a stream of one window's screen rectangle, and wraps
 * that stream in a bindable object whose Bounds follow whichever window is assigned. Track keeps
 * only hook events for the given handle, re-reads the rectangle on each, and suppresses repeats.
 * The nested tracker switches to a fresh Track stream whenever Window changes, and its
 * subscription is tied to Anchors for disposal.
 */
using System;
using System.Drawing;
using System.Reactive;
using System.Reactive.Linq;
using JetBrains.Annotations;
using PInvoke;
using static PInvoke.User32;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;
using static TordaLor.Native.UnsafeNative;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> factory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IObservable<Rectangle?> Track([NotNull] IWindowHandle window)
    {
        // EventMin and EventMax are equal, so the hook covers only location-change events.
        var winEventCallbackArguments = new WinEventHookArguments()
        {
            Flags = default,
            EventMin = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
        };
        // StartWithDefault lets the rectangle be read once at subscription, before any event
        // arrives; the event payload itself is ignored and the bounds come from the handle.
        return factory
            .Create(winEventCallbackArguments)
            .WhenWindowEventTriggered
            .Where(x => x.WindowHandle == window.Handle)
            .StartWithDefault()
            .Select(
                x => new Rectangle?(RetrieveWindowRectangle(window.Handle)))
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
            // Subscribing in the constructor means Bounds tracks Window from the start, and a null
            // Window gives null Bounds.
            this.Track();
        }

        public IWindowHandle Window
        {
            get => window;
            set => RaiseAndSetIfChanged(ref window, value);
        }

        public Rectangle? Bounds
        {
            get => bounds;
            private set => RaiseAndSetIfChanged(ref bounds, value);
        }

        private void Track()
        {
            // Switch drops the previous window's stream when Window changes, so late events from
            // the old window cannot overwrite Bounds.
            this
                .WhenAnyValue(x => x.Window)
                .Select(x => x == null ? Observable.Return<Rectangle?>(null) : factory.Track(x))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }
    }
}
