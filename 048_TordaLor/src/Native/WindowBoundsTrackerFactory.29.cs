/*
 * Turns location-change window events into a stream of one window's screen rectangle, and wraps
 * that stream in an object with change notifications. Track filters hook events down to one
 * handle, reads the rectangle for each one and drops repeats. The nested tracker swaps to a new
 * stream whenever Window changes and writes each result into Bounds. Its subscription is added to
 * Anchors so that disposal ends it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive.Disposables;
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

    /// <summary>
    /// Each call asks the factory for a new hook. Events for other windows are dropped by comparing
    /// handles, and each event that remains triggers a fresh rectangle read.
    /// </summary>
    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        return hookFactory.Create(new WinEventHookArguments
        {
            Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
        }).WhenWindowEventTriggered.Where(x => x.WindowHandle == window.Handle).StartWithDefault().Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle)).DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTrackerFactory.WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker, IDisposableReactiveObject, IDisposable, INotifyPropertyChanged
    {

        private IWindowHandle window;

        private Rectangle? bounds;
        private readonly WindowBoundsTrackerFactory owner;

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;

            // Switch drops the previous window's stream when Window changes, and a null window
            // emits a single null, which clears Bounds.
            this.WhenAnyValue(x => x.Window).Select(x => (x == null ? Observable.Return<Rectangle?>(null) : this.owner.Track(x))).Switch().DistinctUntilChanged().Subscribe(x => Bounds = x).AddTo(base.Anchors);
        }

        public IWindowHandle Window
        {
            get => window;
            set
            {
                // Assigning an equal handle raises no notification, so tracking is not restarted.
                if (Equals(window, value))
                {
                    return;
                }

                window = value;
                RaisePropertyChanged("Window");
            }
        }

        public Rectangle? Bounds
        {
            get => bounds;
            private set
            {
                // Nullable.Equals treats two nulls as equal, and null as unequal to any rectangle.
                if (!Nullable.Equals(Bounds, value))
                {
                    bounds = value;
                    RaisePropertyChanged("Bounds");
                }
            }
        }
    }

}
