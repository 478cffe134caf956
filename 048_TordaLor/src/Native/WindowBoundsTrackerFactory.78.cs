/*
 * Turns native location-change window events into a stream of one window's screen rectangle. Track
 * hooks location-change events, keeps only those for the target handle, re-reads that window's
 * rectangle for each element and drops repeated values. The nested tracker follows its Window
 * property, switches to the new window's stream on each change, and stores the result in Bounds. A
 * null Window gives a null Bounds.
 */
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using System;
using System.Drawing;
using System.Reactive.Linq;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory)
    {
        this.winEventHookWrapperFactory = winEventHookWrapperFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle targetWindow)
    {
        // EventMin and EventMax are both set to this type, so the hook covers only location
        // changes.
        const User32.WindowsEventHookType windowsEventHookType = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE;

        var winEventHook = winEventHookWrapperFactory.Create(new WinEventHookArguments
        {
            Flags = default,
            EventMin = windowsEventHookType,
            EventMax = windowsEventHookType
        });

        // The hook arguments name no window, so events for other windows are filtered out by
        // handle.
        return winEventHook.WhenWindowEventTriggered
            .Where(x => x.WindowHandle == targetWindow.Handle)
            .StartWithDefault()
            .Select(_ => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(targetWindow.Handle))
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

        public WindowBoundsTracker(
            WindowBoundsTrackerFactory factory
        )
        {
            this.factory = factory;
            // Switch drops the previous window's stream when Window changes. Adding the
            // subscription to Anchors ends it when the tracker is disposed.
            this.WhenAnyValue(x => x.Window)
                .Select(x => x != null ? this.factory.Track(x) : Observable.Return(default(Rectangle?)))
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
                // Setting the same window again raises no change, so the stream is not rebuilt.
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
                if (Nullable.Equals(Bounds, value))
                {
                    return;
                }

                bounds = value;
                RaisePropertyChanged(nameof(Bounds));
            }
        }
    }
}
