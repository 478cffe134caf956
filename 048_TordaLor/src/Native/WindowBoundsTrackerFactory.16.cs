/*
 * Turns a window handle into a stream of its screen rectangle, re-reading the rectangle when an
 * out-of-context location-change event is raised for that handle, and wraps the stream in a
 * tracker object whose Bounds follows whichever Window is set. The tracker rebuilds the stream
 * whenever Window changes, publishing null for a null window. Its subscription is held in Anchors.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        this.winEventHookFactory = winEventHookFactory;
    }

    /// <summary>
    /// Each call creates its own hook through the injected factory. Events from other windows are
    /// filtered out, and identical consecutive rectangles are suppressed.
    /// </summary>
    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        return winEventHookFactory
              .Create(
                   new WinEventHookArguments
                   {
                       Flags = WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                       EventMin = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                       EventMax = WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                   })
              .WhenWindowEventTriggered
              .Where(x => x.WindowHandle == window.Handle)
              .StartWithDefault()
              .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
              .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory windowBoundsTrackerFactory;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory windowBoundsTrackerFactory)
        {
            this.windowBoundsTrackerFactory = windowBoundsTrackerFactory;

            // Switch drops the previous window's stream as soon as Window changes, so late events
            // from the old handle cannot overwrite Bounds.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x is null ? Observable.Return((Rectangle?)null) : windowBoundsTrackerFactory.Track(x))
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
                // Assigning the same handle again raises no notification, so the bounds stream is
                // not rebuilt.
                if (Equals(window, value))
                {
                    return;
                }

                window = value;
                this.RaisePropertyChanged(nameof(Window));
            }
        }

        public Rectangle? Bounds
        {
            get => bounds;
            private set
            {
                // Nullable rectangles compare by value, so an unchanged rectangle raises no
                // PropertyChanged.
                if (Equals(Bounds, value))
                {
                    return;
                }

                bounds = value;
                this.RaisePropertyChanged(nameof(Bounds));
            }
        }
    }
}
