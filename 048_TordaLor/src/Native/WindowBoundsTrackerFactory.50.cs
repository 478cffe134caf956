/*
 * Turns location-change WinEvent hooks into streams of a window's screen rectangle. Track keeps
 * only events for the given handle and re-reads the rectangle on each one, dropping repeated
 * values. The nested tracker rebuilds that stream whenever its Window property changes and copies
 * each result into Bounds, which is null while no window is set.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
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

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // Each call to Track asks the factory for its own hook covering only
        // EVENT_OBJECT_LOCATIONCHANGE.
        return winEventHookFactory.Create(new WinEventHookArguments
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

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;
            // Switch drops the previous window's stream when Window changes, so late events from
            // an old window cannot overwrite Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(w => w == null ? Observable.Return<Rectangle?>(null) : owner.Track(w))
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
