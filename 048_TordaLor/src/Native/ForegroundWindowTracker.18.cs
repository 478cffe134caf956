/*
 * Keeps ForegroundWindow equal to the current foreground window. It reads the window once at
 * construction and again on each foreground or focus WinEvent. It maps the raw handle through the
 * handle provider only when the handle changes, and it raises a property change when the mapped
 * value differs. The subscription is held in DisposableBag.
 */
using System;
using System.Reactive.Linq;
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using PInvoke;
using TordaLor;
using TordaLor.Extensions;
using WindowsHook.WinEvents;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan DebounceTime = 250.Milliseconds();

        private IWindowHandle foregroundWindow;

        public ForegroundWindowTracker(
            [NotNull] IWinEventHookFactory winEventHookFactory,
            [NotNull] IWindowHandleProvider windowHandleProvider)
        {
            Guard.ArgumentNotNull(winEventHookFactory, nameof(winEventHookFactory));
            Guard.ArgumentNotNull(windowHandleProvider, nameof(windowHandleProvider));

            // Events of either kind only trigger a fresh read of the foreground window, and each
            // event becomes a reason string.
            var hookEvents = winEventHookFactory.Create(
                    x => x.EventId is User32.WindowsEventHookType.EVENT_SYSTEM_FOREGROUND or User32.WindowsEventHookType.EVENT_OBJECT_FOCUS)
                .Select(x => new { Reason = $"WindowsEventHook Id={x.EventId}" });

            DisposableBag.Add(
                // get foreground window on start tracking
                Observable.Return((long) 0)
                    .Select(x => new { Reason = "Initial" })
                    .Select(x => Observable.Concat(Observable.Return(x), hookEvents))
                    .Switch()
                    .Select(x => x)
                    .Select(x => new { x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() })
                    .DistinctUntilChanged(x => x.ForegroundWindow)
                    .Select(x => new { WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason })
                    .Subscribe(
                        x =>
                        {
                            ForegroundWindow = x.WindowHandle;
                        }));
        }
    
        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // Suppresses PropertyChanged when the provider returns an equal handle.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }

                foregroundWindow = value;
                RaisePropertyChanged();
            }
        }
    }
}
