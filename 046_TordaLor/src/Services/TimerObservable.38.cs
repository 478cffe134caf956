/*
 * Exposes a named timer as an observable of tick counts. The tick counts start at 0. The
 * underlying timer fires once and is rearmed by each callback after observers have handled the
 * tick, so ticks never overlap. The gate lock is shared by the callback, disposal and subscriber
 * delivery. Disposal nulls the timer, and pending callbacks treat that as the signal to stop.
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
    internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
        
        private readonly TimeSpan dueTime;
        /// <summary>
        /// When true, the time observers spent is taken off the next delay, keeping a steady
        /// interval between tick starts.
        /// </summary>
        private readonly bool commutativeDueTime;
        private readonly ISubject<long> subject = new System.Reactive.Subjects.Subject<long>();
        /// <summary>
        /// Also passed to Synchronize, so delivering to observers contends with rescheduling and
        /// disposal.
        /// </summary>
        private readonly object gate = new();
        private readonly Lazy<string> description;

        /// <summary>
        /// Only the callback touches this, and callbacks never run concurrently because the timer
        /// is suspended during each one.
        /// </summary>
        private long counter;
        private Timer timer;
        private readonly string timerName;

        public TimerObservable(string timerName, TimeSpan initialDelay, TimeSpan dueTime, bool commutativeDueTime)
        {
            this.timerName = timerName;
            // The closure uses constructor parameters rather than fields, so ToString works even
            // in the debug log below, before dueTime is assigned.
            description = new Lazy<string>(() =>
            {
                var name = string.IsNullOrEmpty(timerName) ? timerName : "" + timerName;
                return initialDelay == TimeSpan.Zero
                    ? $"Name: {name}, DueTime: {dueTime.TotalMilliseconds:F2}ms"
                    : $"Name: {name}, InitialDelay: {initialDelay.TotalMilliseconds:F2}ms, DueTime: {dueTime.TotalMilliseconds:F2}ms";
            });

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TIMER] Initialized timer {this}");
            }
            this.dueTime = dueTime;

            // Runs when the object's anchors are disposed. A null timer is what the callback
            // checks under the lock before it rearms.
            Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[TIMER] Trying to dispose timer {this}, timer {timer}...");
                }

                lock (gate)
                {
                    timer?.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
            this.commutativeDueTime = commutativeDueTime;
            // An infinite period makes this fire once after initialDelay. It is created last so
            // the callback sees all fields set.
            timer = new Timer(OnNextTimerEvent, null, initialDelay, TimeSpan.FromMilliseconds(-1));
        }

        public string TimerName => timerName;

        private void OnNextTimerEvent(object state)
        {
            var elapsed = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[TIMER] Starting timer event for {this}");
                }
                
                lock (gate)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[TIMER] Timer {this} was already disposed, skipping event");
                        }

                        return;
                    }
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[TIMER] Suspending next event period execution while the event is in progress, timer {this}");
                    }
                    // Suspends the timer while observers run.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                
                var startTimestamp = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[TIMER] Timer {this} is sending event to observers");
                }
                subject.OnNext(counter++);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[TIMER] Timer {this} event has been sent to observers");
                }
                // Measures only observer handling time, which the commutative mode subtracts.
                elapsed = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startTimestamp) / Stopwatch.Frequency);

                lock (gate)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[TIMER] Timer {this} was already disposed, skipping reset period");
                        }
                        return;
                    }
                    // Example: dueTime 1000ms with 300ms handling gives 700ms; 1500ms handling
                    // clamps to 0 and fires at once; non-commutative always waits 1000ms.
                    var nextDueTime = TimeSpan.FromMilliseconds(
                        commutativeDueTime ? Math.Max(0, dueTime.TotalMilliseconds - elapsed.TotalMilliseconds) : dueTime.TotalMilliseconds);
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[TIMER] Launching next timer event for {this}, due time: {nextDueTime}");
                    }
                    // A zero period again means a single firing, so the next callback must rearm
                    // in turn.
                    timer.Change(nextDueTime, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled)
                {
                    Log.Warn($"[TIMER] Error OnNext Timer {this} event", ex);
                }

                // If the exception comes before rearming, the timer stays suspended and no further
                // ticks occur.
                subject.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    // Elapsed stays zero when the event was skipped or failed before being
                    // measured.
                    Log.Debug($"[TIMER] Timer {this} event has been processed in {elapsed.TotalMilliseconds:F2}ms");
                }
            }
        }


        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Each subscriber gets notifications under the gate lock, so disposal waits for any
            // delivery in progress.
            return subject.Synchronize(gate).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder basic)
        {
            base.FormatToString(basic);
            
            basic.Append(description.Value);
        }
    }
}
