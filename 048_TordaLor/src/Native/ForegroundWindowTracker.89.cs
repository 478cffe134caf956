/*
 * Tracks the foreground window and exposes it as a property that raises change notifications. The
 * nested helpers are stages of a reactive pipeline. Long values or window-event hook data become a
 * text reason, which is paired with the native foreground handle read at that moment. The handle
 * is then resolved to an IWindowHandle through a provider and written back to the tracker, and a
 * separate helper emits a seed reason ahead of a source stream.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;

    private static readonly TimeSpan DebounceTimeSpan = TimeSpan.FromMilliseconds(250);

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // object.Equals treats two nulls as equal, so assigning the same handle again, or null
            // over null, raises no PropertyChanged.
            if (object.Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            this.RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }

    [Serializable]
    private sealed class SelectorCache
    {
        public static readonly SelectorCache Instance = new SelectorCache();

        public static Func<long, global::SingleReason<string>> LongSelector;
        public static Func<WinEventHookData, global::SingleReason<string>> WinEventSelector;
        public static Func<global::SingleReason<string>, global::SingleReason<string>> ResultIdentity;
        public static Func<global::SingleReason<string>, global::ReasonWindow<string, nint>> ResultToReasonWindow;
        public static Func<global::ReasonWindow<string, nint>, nint> ReasonWindowToHandle;

        /// <summary>
        /// The incoming long is ignored, so every call yields a reason with the same resource text.
        /// </summary>
        internal global::SingleReason<string> LongToResult(long value)
        {
            return new global::SingleReason<string>(global::ResourceStrings.sesaojombw(16526));
        }

        internal global::SingleReason<string> EventIdToString(WinEventHookData data)
        {
            // The reason text is the hook's event id followed by a resource suffix.
            return new global::SingleReason<string>($"{data.EventId}{global::ResourceStrings.sesaojombw(16495)}");
        }

        internal global::SingleReason<string> Identity(global::SingleReason<string> reason)
        {
            return reason;
        }

        internal global::ReasonWindow<string, nint> ToReasonWithWindow(global::SingleReason<string> reason)
        {
            // The native foreground handle is read when this method runs, so it reflects the
            // window at that moment rather than when the event fired.
            return new global::ReasonWindow<string, nint>(reason.Reason, UnsafeNative.GetForegroundWindow());
        }

        internal nint SelectForegroundWindow(global::ReasonWindow<string, nint> reasonWindow)
        {
            return reasonWindow.ForegroundWindow;
        }
    }

    private sealed class ForegroundWindowMapper
    {
        public IWindowHandleProvider WindowHandleProvider;
        public ForegroundWindowTracker Tracker;

        internal global::WindowReason<IWindowHandle, string> MapToHandleWithReason(global::ReasonWindow<string, nint> reasonWindow)
        {
            // The raw handle is resolved through the provider, and the reason is carried along
            // unchanged.
            return new global::WindowReason<IWindowHandle, string>(WindowHandleProvider.GetByWindowHandle(reasonWindow.ForegroundWindow), reasonWindow.Reason);
        }

        internal void ApplyForegroundWindow(global::WindowReason<IWindowHandle, string> windowReason)
        {
            // Assigning through the property setter means listeners are notified only when the
            // resolved handle differs from the current one.
            Tracker.ForegroundWindow = windowReason.WindowHandle;
        }
    }

    private sealed class ObservableConcatenator
    {
        public IObservable<global::SingleReason<string>> Source;

        internal IObservable<global::SingleReason<string>> PrependToSource(global::SingleReason<string> reason)
        {
            // Concat subscribes to Source only after the single seed reason has been emitted, so
            // subscribers always see the seed first.
            return Observable.Concat(Observable.Return(reason), Source);
        }
    }
}
