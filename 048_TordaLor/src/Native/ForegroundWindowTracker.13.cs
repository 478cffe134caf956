/*
 * Tracks the desktop's foreground window and exposes it as a property that raises a change
 * notification only when the value differs. The helper classes hold the pipeline steps: a step
 * turns a number or a hook event into a text reason, a step pairs that reason with the live
 * foreground handle, a step resolves the raw handle through a window handle provider, and a step
 * writes the result to the property.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : global::TordaLor.Scaffolding.DisposableReactiveObjectWithLogger, global::TordaLor.Native.IForegroundWindowTracker, global::System.ComponentModel.INotifyPropertyChanged
{
    private IWindowHandle foregroundWindow;

    /// <summary>
    /// 250 ms, four times per second; static, so every instance shares it.
    /// </summary>
    private static readonly TimeSpan ForegroundCheckInterval = TimeSpan.FromMilliseconds(value: 250);

    public IWindowHandle ForegroundWindow
    {
        get
        {
            return foregroundWindow;
        }
        private set
        {
            // This static object.Equals also treats null-to-null as equal, so clearing an already
            // empty value raises nothing.
            if (Equals((object)foregroundWindow, (object)value))
            {
                return;
            }

            foregroundWindow = value;
            this.RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }

    [Serializable]
    private sealed class DelegateCache
    {
        public static Func<long, ReasonBox<string>> MakeReasonFromLong;

        public static Func<WinEventHookData, ReasonBox<string>> MakeReasonFromHookData;

        public static Func<ReasonBox<string>, ReasonBox<string>> IdentityReason;

        public static Func<ReasonBox<string>, ForegroundChange<string, nint>> PairWithWindow;

        public static Func<ForegroundChange<string, nint>, nint> SelectWindow;

        public static readonly DelegateCache Instance = new DelegateCache();

        public DelegateCache()
        {
        }

        /// <summary>
        /// The argument is ignored, so every number yields the same looked-up text.
        /// </summary>
        internal ReasonBox<string> CreateReasonFromLong(long value)
        {
            return new ReasonBox<string>(StringResources.Lookup(20661));
        }

        internal ReasonBox<string> BuildHookReason(WinEventHookData hookData)
        {
            // The text is the looked-up prefix followed by the hook event's id.
            return new ReasonBox<string>(StringResources.Lookup(20621) + hookData.EventId);
        }

        internal ReasonBox<string> ReturnReason(ReasonBox<string> reason)
        {
            return reason;
        }

        internal ForegroundChange<string, nint> PairWithForegroundWindow(ReasonBox<string> reason)
        {
            // The handle is read when this runs, not when the reason was made.
            return new ForegroundChange<string, nint>(reason.Reason, UnsafeNative.GetForegroundWindow());
        }

        internal nint SelectWindowHandle(ForegroundChange<string, nint> change)
        {
            return change.ForegroundWindow;
        }
    }

    private sealed class WindowHandleUpdater
    {
        public IWindowHandleProvider WindowHandleProvider;

        public ForegroundWindowTracker Tracker;

        public WindowHandleUpdater()
        {
        }

        internal WindowFailure<IWindowHandle, string> ResolveWindow(ForegroundChange<string, nint> tuple)
        {
            // The reason travels unchanged beside the resolved handle.
            return new WindowFailure<IWindowHandle, string>(WindowHandleProvider.GetByWindowHandle(tuple.ForegroundWindow), tuple.Reason);
        }

        internal void ApplyWindow(WindowFailure<IWindowHandle, string> tuple)
        {
            // Assigning through the setter keeps its equality check and notification; Tracker must
            // be set beforehand.
            Tracker.ForegroundWindow = tuple.WindowHandle;
        }
    }

    private sealed class ReasonSequence
    {
        public IObservable<ReasonBox<string>> Remainder;

        public ReasonSequence()
        {
        }

        internal IObservable<ReasonBox<string>> Prepend(ReasonBox<string> reason)
        {
            // Emits the given reason first, then everything from Remainder, which must be assigned
            // before this is called.
            return Observable.Return(reason).Concat(Remainder);
        }
    }
}
