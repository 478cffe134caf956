/*
 * Keeps the current foreground window as a property that raises a change notification only when
 * the window actually changes. The nested helpers have the shapes of pipeline steps: a timer tick
 * or hook event becomes a reason string, which is paired with the native foreground handle read at
 * that moment. That handle is resolved to an IWindowHandle and written back through the
 * ForegroundWindow setter. ReasonSequence puts one reason ahead of a stream of later ones.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;
    
    private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250);
    
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Re-assigning the same handle returns early, so subscribers are notified only on a
            // real change; static Equals also copes with null on either side.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }

    [Serializable]
    private sealed class Projections
    {
        public static readonly Projections Instance = new Projections();

        public static Func<long, ReasonedValue<string>> FallbackFactory;
        public static Func<WinEventHookData, ReasonedValue<string>> HookEventFactory;
        public static Func<ReasonedValue<string>, ReasonedValue<string>> ResultIdentity;
        public static Func<ReasonedValue<string>, ReasonWindowPair<string, nint>> ResultToWindowPair;
        public static Func<ReasonWindowPair<string, nint>, nint> PairToWindow;

        /// <summary>
        /// The tick value is ignored, so every tick yields the same resource text as its reason.
        /// </summary>
        internal ReasonedValue<string> CreateFallbackValue(long tick)
        {
            return new ReasonedValue<string>(StringResources.GetString(11059));
        }

        internal ReasonedValue<string> FormatHookEvent(WinEventHookData hookData)
        {
            // The event id is appended to the resource text, so an id of 3 gives that text
            // followed by "3".
            return new ReasonedValue<string>($"{StringResources.GetString(11072)}{hookData.EventId}");
        }

        internal ReasonedValue<string> Identity(ReasonedValue<string> value)
        {
            return value;
        }

        internal ReasonWindowPair<string, nint> BuildWindowResult(ReasonedValue<string> value)
        {
            // The handle is queried when this runs, not taken from the hook data, so it reflects
            // the window at projection time.
            return new ReasonWindowPair<string, nint>(value.Reason, UnsafeNative.GetForegroundWindow());
        }

        internal nint SelectForegroundWindow(ReasonWindowPair<string, nint> pair)
        {
            return pair.ForegroundWindow;
        }
    }

    private sealed class ForegroundWindowBinder
    {
        public IWindowHandleProvider WindowHandleProvider;
        public ForegroundWindowTracker Tracker;

        internal WindowReasonPair<IWindowHandle, string> ToWindowHandleAndReason(ReasonWindowPair<string, nint> pair)
        {
            // The raw native handle is turned into an IWindowHandle by the provider; the reason is
            // carried along unchanged.
            return new WindowReasonPair<IWindowHandle, string>(WindowHandleProvider.GetByWindowHandle(pair.ForegroundWindow), pair.Reason);
        }

        internal void ApplyForegroundWindow(WindowReasonPair<IWindowHandle, string> pair)
        {
            // Assigning through the property setter applies its equality check, so repeated
            // handles raise no notification.
            Tracker.ForegroundWindow = pair.WindowHandle;
        }
    }

    private sealed class ReasonSequence
    {
        public IObservable<ReasonedValue<string>> Changes;

        internal IObservable<ReasonedValue<string>> PrependReason(ReasonedValue<string> value)
        {
            // Concat emits the given value first and subscribes to Changes only after that single
            // value completes.
            return Observable.Concat(Observable.Return(value), Changes);
        }
    }
}
