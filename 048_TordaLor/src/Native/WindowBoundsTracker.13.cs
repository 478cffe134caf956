/*
 * Publishes a window's on-screen rectangle as an observable stream of nullable rectangles. Track
 * listens for location-change window events, keeps only those for the given handle, and reads the
 * rectangle again on each one. CreateTracker returns an object with a settable Window that drives
 * its Bounds property. Changing Window switches to a new Track stream, and a null Window sets
 * Bounds to null.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using DynamicData.Tests;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Services;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
    {
        private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory;

        // ReSharper disable once SuggestBaseTypeForParameter
        public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory)
        {
            this.winEventHookWrapperFactory = winEventHookWrapperFactory;
        }
        
        /// <summary>
        /// Each call asks the factory for a new hook wrapper, so every Track stream has its own
        /// wrapper rather than sharing one.
        /// </summary>
        public IObservable<Rectangle?> Track(IWindowHandle window)
        {
            var wef = winEventHookWrapperFactory.Create(new WinEventHookArguments
            {
                EventMin = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                EventMax = PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                Flags = PInvoke.User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            });
            
            // The event item itself is discarded, so any item, including the one StartWithDefault
            // places first, triggers a fresh read of the rectangle. DistinctUntilChanged then
            // drops reads equal to the previous one, such as events that left the rectangle
            // unchanged.
            return wef
                .WhenWindowEventTriggered
                .Where(x => x.WindowHandle == window.Handle)
                .StartWithDefault()
                .Select(x => new Rectangle?(UnsafeNative.RetrieveWindowRectangle(window.Handle)))
                .DistinctUntilChanged();
        }

        public IWindowBoundsTracker CreateTracker()
        {
            return new WindowBoundsTracker(this);
        }
        
        private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
        {
            private readonly WindowBoundsTrackerFactory owner;

            public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
            {
                this.owner = owner;
                // Switch drops the previous window's stream whenever Window changes, so Bounds
                // never takes values from an old window. The subscription is held in Anchors.
                this.WhenAnyValue(x => x.Window)
                    .Select(x => x == null ? Observable.Return(default(Rectangle?)) : owner.Track(x))
                    .Switch()
                    .DistinctUntilChanged()
                    .Subscribe(x => Bounds = x)
                    .AddTo(Anchors);
            }
            
            
            public IWindowHandle Window
            {
                [CanBeNull]
                get => window;
                set
                {
                    // Skipping equal values avoids raising a change, which would otherwise rebuild
                    // the Track subscription for the same window.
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
                [CanBeNull]
                get => bounds;
                private set
                {
                    // Bounds is set only by the subscription above, and an equal rectangle raises
                    // no change.
                    if (Equals(bounds, value))
                    {
                        return;
                    }

                    bounds = value;
                    RaisePropertyChanged(nameof(Bounds));
                }
            }
            
            [CanBeNull] 
            private IWindowHandle window;
            [CanBeNull] 
            private Rectangle? bounds;
        }
    }
}
