/*
 * Tracks the foreground window by merging focus, foreground and move/size-end hook events,
 * starting one second after construction with an initial reason. That stream is sampled every 250
 * ms, the current foreground handle is read and deduplicated, resolved through the handle provider
 * and stored in ForegroundWindow, which raises change notification. The subscription sits in
 * Anchors, so disposal ends it.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using DynamicData;
using DynamicData.Binding;
using PInvoke;
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        /// <summary>
        /// Each 250 ms period yields at most one foreground check, and only if an event arrived in
        /// it.
        /// </summary>
        private static readonly TimeSpan EmitThreshold = TimeSpan.FromMilliseconds(250);

        private IWindowHandle foregroundWindow;

        public ForegroundWindowTracker(IEventWaiter eventWaiter, IWindowHandleProvider windowHandleProvider)
        {
            Log.Debug($@"Creating foreground watcher");
            
            var reasonStream = Observable.Merge(
                eventWaiter
                    .WaitEvent(WindowsEventHookType.EVENT_OBJECT_FOCUS),
                eventWaiter
                    .WaitEvent(WindowsEventHookType.EVENT_SYSTEM_FOREGROUND),
                eventWaiter
                    .WaitEvent(WindowsEventHookType.EVENT_SYSTEM_MOVESIZEEND))
                .Select(x => new ReasonValue<string>($"{x.EventId}{global::StringResources.GetString(25953)}"));
            // The one-shot timer's value is prepended to the event stream, so the window is read
            // once even with no hook event.
            Observable.Timer(TimeSpan.FromSeconds(1))
                .Select(x => new ReasonValue<string>(global::StringResources.GetString(32275)))
                .Select(x => Observable.Return(x).Concat(reasonStream))
                .Switch()
                .Sample(EmitThreshold)
                .Select(x => new ForegroundChange<string, nint>(x.Reason, UnsafeNative.GetForegroundWindow()))
                .DistinctUntilChanged(x => x.ForegroundWindow)
                .Select(x => new WindowReason<IWindowHandle, string>(windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason))
                .Subscribe(x => ForegroundWindow = x.WindowHandle)
                .AddTo(Anchors);
        }

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // Equal values return early so PropertyChanged fires only on a real change.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }

                foregroundWindow = value;
                RaisePropertyChanged(nameof(ForegroundWindow));
            }
        }
    }
}
