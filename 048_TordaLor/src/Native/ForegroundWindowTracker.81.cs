/*
 * Turns timer ticks and window-event hook data into text reasons, then pairs each reason with the
 * window that is in the foreground at that moment and publishes the result as ForegroundWindow.
 * The helper methods are typed to chain in order: a tick or hook event becomes a ReasonBox, a
 * ReasonBox becomes a ForegroundChange snapshot, and the binder wraps that snapshot's raw handle
 * in an IWindowHandle and assigns it to its Owner. InitialValueConcatenator puts one reason ahead
 * of a later event sequence.
 */
using System;
using System.Reactive.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    [Serializable]
    private sealed class ForegroundSelectors
    {
        /// <summary>
        /// Each delegate field has the same signature as one instance method below, so it can hold
        /// that method bound to Instance.
        /// </summary>
        public static Func<long, global::ReasonBox<string>> LongToReason;
        public static Func<WinEventHookData, global::ReasonBox<string>> HookDataToReason;
        public static Func<global::ReasonBox<string>, global::ReasonBox<string>> PassThroughReason;
        public static Func<global::ReasonBox<string>, global::ForegroundChange<string, nint>> ReasonToSnapshot;
        public static Func<global::ForegroundChange<string, nint>, nint> SnapshotToHandle;

        public static readonly ForegroundSelectors Instance = new ForegroundSelectors();

        /// <summary>
        /// The tick value is ignored, so every tick produces a reason with the same resource text.
        /// </summary>
        internal global::ReasonBox<string> ReasonFromId(long tick)
        {
            return new global::ReasonBox<string>(global::ResourceLookup.GetResourceString(40813));
        }

        internal global::ReasonBox<string> ReasonFromHookData(WinEventHookData hookData)
        {
            // The reason text is a resource string followed by the hook's EventId.
            return new global::ReasonBox<string>($"{global::ResourceLookup.GetResourceString(40807)}{hookData.EventId}");
        }

        internal global::ReasonBox<string> Identity(global::ReasonBox<string> reason)
        {
            return reason;
        }

        internal global::ForegroundChange<string, nint> SnapshotFromReason(global::ReasonBox<string> reason)
        {
            // The foreground window is read when this method runs, not when the event that
            // produced the reason was raised.
            return new global::ForegroundChange<string, nint>(reason.Reason, UnsafeNative.GetForegroundWindow());
        }

        internal nint HandleFromSnapshot(global::ForegroundChange<string, nint> snapshot)
        {
            return snapshot.ForegroundWindow;
        }

    }

    private sealed class ForegroundWindowBinder
    {
        public IWindowHandleProvider HandleProvider;
        public ForegroundWindowTracker Owner;

        internal global::WindowReason<IWindowHandle, string> CreateChange(global::ForegroundChange<string, nint> snapshot)
        {
            return new global::WindowReason<IWindowHandle, string>(HandleProvider.GetByWindowHandle(snapshot.ForegroundWindow), snapshot.Reason);
        }

        internal void ApplyChange(global::WindowReason<IWindowHandle, string> change)
        {
            // Assigning through the setter means a handle equal to the current one raises no
            // change notification.
            Owner.ForegroundWindow = change.WindowHandle;
        }
    }

    private sealed class InitialValueConcatenator
    {
        public IObservable<global::ReasonBox<string>> SubsequentEvents;

        internal IObservable<global::ReasonBox<string>> PrependValue(global::ReasonBox<string> reason)
        {
            // Concat subscribes to SubsequentEvents only after the prepended value has been
            // emitted, so that reason always comes first.
            return Observable.Concat(Observable.Return(reason), SubsequentEvents);
        }
    }

    private IWindowHandle foregroundWindow;

    private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250.0);

    public IWindowHandle ForegroundWindow
    {
        get
        {
            return foregroundWindow;
        }

        private set
        {
            // object.Equals also treats two nulls as equal, so clearing an already-null window
            // raises no PropertyChanged.
            if (object.Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            this.RaisePropertyChanged("ForegroundWindow");
        }
    }
}
