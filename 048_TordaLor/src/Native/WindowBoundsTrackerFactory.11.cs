/*
 * Turns a window's position and size into an observable stream driven by an out-of-context
 * location-change hook. Track keeps only the hook events for one handle, reads that window's
 * rectangle for each remaining item and drops repeated values. CreateTracker returns a reactive
 * object whose Window property chooses the handle and whose Bounds property holds the latest
 * rectangle.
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
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
    {
        // EventMin and EventMax are the same, so the hook reports only location-change events.
        return hookFactory.Create(new WinEventHookArguments
            {
                Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
            }).WhenWindowEventTriggered
            .Where(e => e.WindowHandle == windowHandle.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle))
            .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new BoundsTracker(this);
    }

    private sealed class BoundsTracker : DisposableReactiveObject, IWindowBoundsTracker, IDisposableReactiveObject, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly WindowBoundsTrackerFactory trackerFactory;

        private IWindowHandle window;

        private Rectangle? bounds;

        public BoundsTracker(WindowBoundsTrackerFactory trackerFactory)
        {
            this.trackerFactory = trackerFactory;
            // Switch drops the subscription to the previous handle's stream whenever Window
            // changes, so a stale window cannot overwrite Bounds. A null handle maps to a single
            // null rectangle.
            this.WhenAnyValue(x => x.Window)
                .Select(handle => handle == null ? Observable.Return<Rectangle?>(null) : this.trackerFactory.Track(handle))
                .Switch()
                .DistinctUntilChanged()
                .Subscribe(x => Bounds = x)
                .AddTo(Anchors);
        }

        public IWindowHandle Window
        {
            get
            {
                return window;
            }
            set
            {
                // Setting an equal handle raises no change, so WhenAnyValue does not start a
                // second Track for the same window.
                if (!object.Equals(window, value))
                {
                    window = value;
                    RaisePropertyChanged("Window");
                }
            }
        }

        public Rectangle? Bounds
        {
            get
            {
                return bounds;
            }
            private set
            {
                // Compares against the current Bounds, so a repeated rectangle raises no change
                // notification.
                if (!Nullable.Equals(Bounds, value))
                {
                    bounds = value;
                    RaisePropertyChanged("Bounds");
                }
            }
        }
    }
}
