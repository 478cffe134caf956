// ReSharper disable JoinDeclarationAndInitializer
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Properties;
using TordaLor.Scaffolding;
namespace TordaLor.Native
{
    partial class ForegroundWindowTracker
    {
        public ForegroundWindowTracker(IWindowHandleProvider windowHandleProvider, WinEventHookTracker winEventHookTracker)
        {
            // Each subscription starts its own timer, so a tick with an empty reason arrives every
            // 250 ms after that subscription begins.
            var periodicChecks = Observable.Interval(UpdateThrottle).Select(
                _ => new { Reason = "" }
            );

            // Every hook event starts a fresh series, with the event's own reason first and then
            // the periodic ticks; Switch drops the previous series, so polling restarts with each
            // event and does not begin before the first one. DistinctUntilChanged on the raw
            // handle passes only changed windows on to the provider lookup.
            winEventHookTracker.WhenWinEventHook
                .Select(
                    _arg => new { Reason = "" + _arg.EventId }
                ).Select(
                    _ => Observable.Concat(
                        Observable.Return(_),
                        periodicChecks
                    )
                ).Switch(
                ).Select(
                    _arg => new { _arg.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() }
                ).DistinctUntilChanged(
                    x => x.ForegroundWindow
                ).Select(
                    x => new
                    {
                        WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow),
                        x.Reason
                    }
                ).ActOnEveryObject(
                    x =>
                    {
                        if (Log.IsDebugEnabled) Log.Debug($@"Setting foreground window: {x} due to {x.Reason}");
                        // The reason is only logged; the tracked value takes only the looked-up
                        // handle.
                        ForegroundWindow = x.WindowHandle;
                    }
                ).AddTo(Anchors);
        }
    }
}
