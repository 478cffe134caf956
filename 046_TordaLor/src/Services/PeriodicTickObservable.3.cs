/*
 * Emits an increasing counter to subscribers from a one-shot Timer that re-arms itself after each
 * tick. The callback disarms the timer, pushes the tick through the subject, and only then
 * schedules the next run. The timerSync lock is shared by the callback, by disposal and by every
 * subscription, so observer calls are serialized with timer changes. Disposal through Anchors
 * nulls the timer, so a callback already in flight exits. With reportInterop set, time spent in
 * subscribers is deducted from the next delay.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class PeriodicTickObservable : DisposableReactiveObject, IObservable<long>
    {
        private readonly TimeSpan delay;
        private readonly bool reportInterop;
        private readonly ISubject<long> subject = new Subject<long>();
        private readonly object timerSync = new();
        
        private long currentTick;
        private Timer timer;
        private readonly string name;
        
        private static readonly IFluentLog Log = typeof(PeriodicTickObservable).PrepareLogger();
        private readonly Lazy<string> parameters;

        public PeriodicTickObservable(string name, TimeSpan dueTime, TimeSpan delay, bool reportInterop)
        {
            this.name = name;
            this.parameters = new(() =>
            {
                // A null or empty name is used as is; otherwise it is prefixed, e.g. "poll"
                // becomes "named timer poll".
                var timerName = string.IsNullOrEmpty(name) ? name : "named timer " + name;
                return dueTime == TimeSpan.Zero
                    ? $"{timerName}, delay={delay.TotalMilliseconds}ms"
                    : $"{timerName}, dueTime={dueTime.TotalMilliseconds}ms, delay={delay.TotalMilliseconds}ms";
            });
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Initializing");
            this.delay = delay;

            this.reportInterop = reportInterop;
            // A period of -1 makes the timer fire once after dueTime, and OnTimerCallback re-arms
            // it each time.
            timer = new Timer(OnTimerCallback, null, dueTime, TimeSpan.FromMilliseconds(-1));

            Disposable.Create(DisposeTimer).AddTo(Anchors);
        }

        public string TimerName => name;        

        private void OnTimerCallback(object state)
        {
            var elapsed = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disabling timer before processing");
                lock (timerSync)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer is already disposed");
                        return;
                    }
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disabling timer");
                    // Disarming before emitting keeps a slow subscriber from overlapping with
                    // another timer firing.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                var ticksStart = Stopwatch.GetTimestamp();

                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Emitting OnTick event {currentTick}");
                subject.OnNext(currentTick++);
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Emitted OnTick event");
                // Converts the Stopwatch tick difference into seconds by dividing by
                // Stopwatch.Frequency.
                elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - ticksStart) / (float) Stopwatch.Frequency);
                lock (timerSync)
                {
                    // Disposal may have happened during emission, so re-arming a disposed timer is
                    // skipped.
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer is already disposed");
                        return;
                    }
                    // Example: with a delay of 1000ms and subscribers taking 300ms, the next delay
                    // is 700ms when reportInterop is set and 1000ms otherwise. An overrun clamps
                    // to 0, so the next tick fires at once.
                    var nextDelay = TimeSpan.FromMilliseconds(reportInterop ? Math.Max(0, delay.TotalMilliseconds - elapsed.TotalMilliseconds) : delay.TotalMilliseconds);
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Setting timer delay to {nextDelay}");
                    // A period of zero again means a single firing.
                    timer.Change(nextDelay, TimeSpan.Zero);   
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled) Log.Warn($"[{this}] Unexpected exception during process execution", ex);
                // An exception here skips the re-arm, so ticks stop, and the subject is terminated
                // with the error.
                subject.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Consumed {elapsed.TotalMilliseconds:F0}ms");
            }
        }

        private void DisposeTimer()
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing timer");
            lock (timerSync)
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing timer {timer}");
                timer?.Dispose();
                timer = null;
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Observer calls run under timerSync, the same lock taken when the timer is changed or
            // disposed.
            return subject.Synchronize(timerSync).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);

            builder.Append(parameters.Value);
        }
    }
}
