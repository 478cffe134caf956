/*
 * Emits an increasing counter to subscribers on a schedule built from one-shot
 * System.Threading.Timer firings. The constructor arms the timer for the initial delay only. Each
 * callback pauses the timer under timerLock, pushes the next counter value through the subject,
 * and then re-arms the timer for the next delay. Disposal, registered on Anchors, takes the same
 * lock, disposes the timer and nulls it. The callback checks for null both before and after
 * pushing, so a disposed timer is never re-armed.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class PeriodicTimer : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(PeriodicTimer).PrepareLogger();

        private readonly bool subtractExecutionTimeFromPeriod;
        private readonly ISubject<long> timerSubject = new Subject<long>();
        private readonly object timerLock = new();
        private readonly Lazy<string> to_string;

        private long counter;
        private Timer backingTimer;
        private readonly TimeSpan period;
        private readonly string timerName;

        public PeriodicTimer(
            string timerName,
            TimeSpan initialDelay,
            TimeSpan period,
            bool subtractExecutionTimeFromPeriod)
        {
            this.timerName = timerName;
            // The description captures the constructor arguments rather than fields, so the debug
            // log just below can format it before period is assigned; it is built once, on first
            // use.
            to_string = new Lazy<string>(
                () =>
                {
                    var name = string.IsNullOrEmpty(timerName) ? timerName : "Unknown: " + timerName;
                    
                    return initialDelay == TimeSpan.Zero
                        ? $"{name}[Period: {period.TotalMilliseconds}]"
                        : $"{name}[InitialDelay: {initialDelay.TotalMilliseconds}, Period: {period.TotalMilliseconds}]";
                });

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Starting PeriodicTimer: {this}");
            }

            this.period = period;
            this.subtractExecutionTimeFromPeriod = subtractExecutionTimeFromPeriod;
            // An infinite period makes this a single firing; ExecPeriodically schedules each later
            // one itself, so callbacks never overlap.
            backingTimer = new Timer(
                ExecPeriodically,
                default,
                initialDelay,
                TimeSpan.FromMilliseconds(Timeout.Infinite));

            Disposable.Create(
                    () =>
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[{this}] Disposing timer");
                        }

                        lock (timerLock)
                        {
                            if (Log.IsDebugEnabled)
                            {
                                Log.Debug($"[{this}] Disposing timer: {backingTimer}");
                            }
                            backingTimer?.Dispose();
                            backingTimer = default;
                        }
                    })
                .AddTo(Anchors);
        }

        public string TimerName => timerName;

        private void ExecPeriodically(object state)
        {
            var sw = new Stopwatch();
            try
            {
                if (Log.IsDebugEnabled) {Log.Debug($"[{this}] Execution started");}
                lock (timerLock)
                {
                    if (backingTimer == null)
                    {
                        if (Log.IsDebugEnabled) {Log.Debug($"[{this}] timer disposed, do not execute anything");}
                        return;
                    }
                    
                    if (Log.IsDebugEnabled) {Log.Debug($"[{this}] Executing timer subscriptions");}
                    backingTimer?.Change(Timeout.Infinite, Timeout.Infinite);
                }

                sw.Start();
                if (Log.IsDebugEnabled) {Log.Debug($"[{this}] pushing event");}
                // Post-increment makes the first value 0. The push runs outside timerLock, but
                // delivery to each observer is synchronized on that lock, so disposal waits for a
                // delivery in flight.
                timerSubject.OnNext(counter++);
                sw.Stop();
                if (Log.IsDebugEnabled) {Log.Debug($"[{this}] Execution complete");}
                
                lock (timerLock)
                {
                    if (backingTimer == null)
                    {
                        if (Log.IsDebugEnabled) {Log.Debug($"[{this}] timer disposed after execution complete, do not execute anything");}
                        return;
                    }
                    // With a 1000 ms period, a 300 ms execution gives 700 ms when execution time
                    // is subtracted, or 1000 ms otherwise; a 1200 ms execution clamps to 0 and
                    // fires at once.
                    var nextTimerDelay = TimeSpan.FromMilliseconds(subtractExecutionTimeFromPeriod ? Math.Max(0, period.TotalMilliseconds - sw.Elapsed.TotalMilliseconds) : period.TotalMilliseconds);
                    if (Log.IsDebugEnabled) {Log.Debug($"[{this}] next execution in {nextTimerDelay}");}
                    // A zero period keeps this a single firing as well.
                    backingTimer.Change(nextTimerDelay, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled) {Log.Warn($"[{this}] Exception during execution", ex);}
                // Because the re-arm above is skipped, an exception leaves the timer stopped, and
                // OnError ends the subject's sequence for every subscriber.
                timerSubject.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled) {Log.Debug($"[{this}] Execution took {sw.Elapsed.TotalMilliseconds:n2}");}
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Each subscription gets its own wrapper, which serializes calls to the observer under
            // timerLock.
            return timerSubject.Synchronize(timerLock).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(to_string.Value);
        }
    }
}
