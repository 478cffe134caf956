/*
 * Keeps the current foreground window and raises a property change only when it differs from the
 * stored one. Nested helpers form the update steps. A reason is built from a tick or a hook
 * record, paired with the handle from the Win32 foreground query, resolved to an IWindowHandle
 * through a provider and assigned to the tracker. A sequencer puts one reason ahead of later ones.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using TordaLor.Scaffolding;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan SamplingInterval = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle? ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Comparison uses object.Equals, so distinct handle objects that compare equal count
            // as the same window, and assigning null over null raises nothing.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            this.foregroundWindow = value;
            RaisePropertyChanged();
        }
    }

    [Serializable]
    private sealed class ForegroundSelectors
    {
        public static readonly ForegroundSelectors Instance = new ForegroundSelectors();

        public static Func<long, Rejection<string>> LongToReason;

        public static Func<WinEventHookData, Rejection<string>> HookDataToReason;

        public static Func<Rejection<string>, Rejection<string>> IdentityReason;

        public static Func<Rejection<string>, FocusRejection<string, nint>> ReasonToSnapshot;

        public static Func<FocusRejection<string, nint>, nint> SnapshotToHandle;

        internal Rejection<string> CreateUnknownReason(long tick)
        {
            // The tick is ignored, so every tick yields the same resource-string reason.
            return new Rejection<string>(ResourceStrings.GetString(21580));
        }

        internal Rejection<string> CreateHookReason(WinEventHookData hookData)
        {
            // The resource text is followed directly by the hook's event id, with no separator.
            return new Rejection<string>($"{ResourceStrings.GetString(21541)}{hookData.EventId}");
        }

        internal Rejection<string> PassThroughReason(Rejection<string> reason)
        {
            return reason;
        }

        internal FocusRejection<string, nint> CreateSnapshot(Rejection<string> reason)
        {
            // The foreground handle is read when the snapshot is created, not when its reason was
            // produced.
            return new FocusRejection<string, nint>(reason.Reason, UnsafeNative.GetForegroundWindow());
        }

        internal nint GetSnapshotHandle(FocusRejection<string, nint> snapshot)
        {
            return snapshot.ForegroundWindow;
        }
    }

    private sealed class ForegroundWindowUpdater
    {
        public IWindowHandleProvider WindowHandleProvider;
        public ForegroundWindowTracker Tracker;

        internal WindowRejection<IWindowHandle, string> ToWindowChange(FocusRejection<string, nint> snapshot)
        {
            // The raw handle is resolved through the provider, and the reason travels alongside
            // it.
            return new WindowRejection<IWindowHandle, string>(WindowHandleProvider.GetByWindowHandle(snapshot.ForegroundWindow), snapshot.Reason);
        }

        internal void ApplyWindowChange(WindowRejection<IWindowHandle, string> change)
        {
            // Goes through the setter, so an unchanged window produces no notification.
            Tracker.ForegroundWindow = change.WindowHandle;
        }
    }

    private sealed class ForegroundEventSequencer
    {
        public IObservable<Rejection<string>> FollowingChanges;

        internal IObservable<Rejection<string>> EmitThenFollow(Rejection<string> reason)
        {
            // Emits the given reason first, then each item of FollowingChanges.
            return FollowingChanges.StartWith(reason);
        }
    }
}
