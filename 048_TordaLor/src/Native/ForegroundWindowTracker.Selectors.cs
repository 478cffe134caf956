using System;
using System.ComponentModel;

namespace TordaLor.Native
{
    internal sealed partial class ForegroundWindowTracker : INotifyPropertyChanged
    {
        [Serializable]
        private sealed class SelectorCache
        {
            public static readonly SelectorCache Instance = new SelectorCache();

            public static Func<long, ReasonWrapper<string>> ReasonFromLong;
            public static Func<WinEventHookData, ReasonWrapper<string>> ReasonFromHookData;
            public static Func<ReasonWrapper<string>, ReasonWrapper<string>> PassThroughReason;
            public static Func<ReasonWrapper<string>, ForegroundWindowReason<string, nint>> ReasonWithWindowHandle;
            public static Func<ForegroundWindowReason<string, nint>, nint> WindowHandleSelector;

            internal ReasonWrapper<string> CreateFromTick(long tick)
            {
                // The tick count is ignored; every timer-driven lookup carries the same reason
                // text.
                return new ReasonWrapper<string>(FormatStringLookup.mgbekbtvib(211));
            }

            internal ReasonWrapper<string> CreateFromHookData(WinEventHookData hookData)
            {
                // The event id is appended so the reason records which system window event
                // triggered the lookup.
                return new ReasonWrapper<string>($"{FormatStringLookup.mgbekbtvib(242)}{hookData.EventId}");
            }

            internal ReasonWrapper<string> Identity(ReasonWrapper<string> reason)
            {
                return reason;
            }

            internal ForegroundWindowReason<string, nint> CaptureForegroundWindow(ReasonWrapper<string> reason)
            {
                // The foreground window is read at the moment this runs, pairing the reason with
                // the handle current at that time.
                return new ForegroundWindowReason<string, nint>(reason.Reason, UnsafeNative.GetForegroundWindow());
            }

            internal nint GetWindowHandle(ForegroundWindowReason<string, nint> reason)
            {
                return reason.ForegroundWindow;
            }
        }
    }
}
