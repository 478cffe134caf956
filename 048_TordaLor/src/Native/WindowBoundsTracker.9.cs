/*
 * Turns Win32 location-change events into a stream of screen rectangles for one window, and
 * exposes that stream as a bindable Bounds property. Track asks the hook provider for a
 * location-change hook, keeps only events for the given handle, and reads the window's rectangle
 * on each one. A tracker made by CreateTracker watches its Window property, switches to a fresh
 * Track stream whenever Window changes, and pushes each result into Bounds.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using static PInvoke.User32;
using PropertyBinder;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookProvider;

        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookProvider)
        {
            this.hookProvider = hookProvider;
        }
        
        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            // Each call creates its own hook. EventMin equals EventMax, so only location-change
            // events arrive, but they come for every window, which is why the handle filter
            // follows.
            return hookProvider.Create(
                    new WinEventHookArguments
                    {
                        Flags = WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                        EventMin = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                        EventMax = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                    })
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(_ => new Rectangle?(UnsafeNative.RetrieveWindowRectangle(window.Handle)))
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

                this.WhenAnyValue(x => x.Window)
                    .Select(window => window == null ? Observable.Return<Rectangle?>(null) : factory.Track(window))
                    .Switch()
                    .DistinctUntilChanged()
                    .Subscribe(rectangle => Bounds = rectangle)
                    .AddTo(Anchors);
            }
            
            public IWindowHandle Window
            {
                get => window;
                set => this.RaiseAndSetIfChanged(ref window, value);
            }

            public Rectangle? Bounds
            {
                get => bounds;
                private set => this.RaiseAndSetIfChanged(ref bounds, value);
            }
        }
    }
}
