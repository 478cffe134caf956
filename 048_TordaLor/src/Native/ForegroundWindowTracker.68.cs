/*
 * Tracks which native window is in the foreground and exposes it as a property that raises change
 * notifications. Nested helper classes hold the steps of a reactive pipeline. DelegateCache turns
 * hook events or ticks into reason strings and pairs each reason with the handle from
 * GetForegroundWindow. ForegroundWindowMapper resolves that raw handle to an IWindowHandle through
 * a provider and writes it to the owner's property. StreamPrepender emits one reason ahead of a
 * later stream. Notifications are raised from the property setter, and only when the handle
 * differs.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker, INotifyPropertyChanged
    {
        private IWindowHandle foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // object.Equals(a, b) treats two nulls as equal and otherwise defers to the
                // handle's own Equals, so an equal handle raises no notification.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }

                foregroundWindow = value;
                RaisePropertyChanged(nameof(ForegroundWindow));
            }
        }

        private static readonly TimeSpan PollingInterval = TimeSpan.FromMilliseconds(250);

        [Serializable]
        private sealed class DelegateCache
        {
            public static Func<long, string> TimeoutReasonFactory;

            public static Func<WinEventHookData, string> HookReasonFactory;

            public static Func<string, string> ReasonIdentity;

            public static Func<string, (string Reason, nint ForegroundWindow)> WindowInfoFactory;

            public static Func<(string Reason, nint ForegroundWindow), nint> WindowSelector;

            public static readonly DelegateCache Instance = new DelegateCache();

            public DelegateCache()
            {
            }

            internal string MakeTimeoutReason(long tick)
            {
                return "WinEventHookWrapper is not supported on this OS";
            }

            internal string MakeHookReason(WinEventHookData hookData)
            {
                return $"Hook has triggered: {hookData.EventId}";
            }

            internal string ReturnReason(string reason)
            {
                return reason;
            }

            /// <summary>
            /// The foreground handle is read when this method runs, not when the hook event or tick
            /// was produced.
            /// </summary>
            internal (string Reason, nint ForegroundWindow) MakeWindowInfo(string reason)
            {
                return (reason, UnsafeNative.GetForegroundWindow());
            }

            internal nint SelectWindow((string Reason, nint ForegroundWindow) info)
            {
                return info.ForegroundWindow;
            }
        }

        private sealed class ForegroundWindowMapper
        {
            public IWindowHandleProvider WindowHandleProvider;

            public ForegroundWindowTracker Owner;

            public ForegroundWindowMapper()
            {
            }

            internal (IWindowHandle WindowHandle, string Reason) MapToWindowHandle((string Reason, nint ForegroundWindow) change)
            {
                // The reason travels with the resolved handle, but ApplyForegroundWindow uses only
                // the handle.
                return (WindowHandleProvider.GetByWindowHandle(change.ForegroundWindow), change.Reason);
            }

            internal void ApplyForegroundWindow((IWindowHandle WindowHandle, string Reason) windowReason)
            {
                // Assigning through the property setter means repeated equal handles are dropped
                // here rather than earlier in the stream.
                Owner.ForegroundWindow = windowReason.WindowHandle;
            }
        }

        private sealed class StreamPrepender
        {
            public IObservable<string> SubsequentChanges;

            public StreamPrepender()
            {
            }

            internal IObservable<string> PrependReason(string reason)
            {
                // SubsequentChanges is read when this method is called, so it must be set first.
                // Concat subscribes to it only after the single reason has been emitted, so that
                // reason always arrives first.
                return Observable.Concat(Observable.Return(reason), SubsequentChanges);
            }
        }
    }
}
