/*
 * Turns location-change window events into a stream of window rectangles for one handle, and
 * provides a tracker whose Bounds follows whichever window is assigned to it. Track filters hook
 * events to the handle, and each event, plus the StartWithDefault seed, causes a fresh rectangle
 * read, with repeated values dropped. The nested tracker switches streams whenever Window changes
 * and keeps its subscription in Anchors.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Threading;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;
        
    public WindowBoundsTrackerFactory(TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle handle)
    {
        // Each call creates its own hook whose event range covers only
        // EVENT_OBJECT_LOCATIONCHANGE; events for other windows are dropped by comparing handles.
        return TrackWindowBounds(
                hookFactory.Create(new WinEventHookArguments
                {
                    Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                    EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                    EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
                }).WhenWindowEventTriggered.Where(x => x.WindowHandle == handle.Handle),
                handle);
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }

    private static IObservable<Rectangle?> TrackWindowBounds(IObservable<WinEventHookData> events, IWindowHandle window)
    {
        return events
            .StartWithDefault()
            .Select(_ => (Rectangle?) UnsafeNative.RetrieveWindowRectangle(window.Handle))
            .DistinctUntilChanged();
    }

    private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
    {
        private readonly WindowBoundsTrackerFactory owner;
        private IWindowHandle window;
        private Rectangle? bounds;

        public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
        {
            this.owner = owner;

            // Switch drops the previous window's stream when Window changes, so only the latest
            // window's bounds reach Bounds; a null window yields a single null.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x is null ? Observable.Return<Rectangle?>(null) : owner.Track(x))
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
                // An equal value raises no notification, so WhenAnyValue does not rebuild the
                // tracking stream.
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
                if (Equals(bounds, value))
                {
                    return;
                }
                bounds = value;
                RaisePropertyChanged();
            }
        }
    }
}
