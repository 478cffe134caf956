/*
 * Runs a System.Threading.Timer that fires once and then rearms itself from its own callback, so
 * ticks cannot overlap. Each firing disarms the timer, pushes a running counter to subscribers
 * synchronously and measures how long they took. It then schedules the next firing either a full
 * period later or, when reduceDueTimeOnOperationTook is set, the period minus that elapsed time.
 * The gate lock is shared by the callback, the disposal anchor and subscriber delivery, and a null
 * internalTimer is the signal that disposal has happened. An exception in the callback is
 * forwarded to subscribers as OnError.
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
    internal sealed class ObservableTimer : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(ObservableTimer).PrepareLogger();
        private readonly TimeSpan period;
        private readonly bool reduceDueTimeOnOperationTook;
        private readonly ISubject<long> timerFinished = new Subject<long>();
        private readonly object gate = new();
        private readonly Lazy<string> timerLazyName;
        /// <summary>
        /// Tick index, read then incremented on each emission, so subscribers see 0, 1, 2 and so
        /// on.
        /// </summary>
        private long intervalId;
        private Timer internalTimer;
        private readonly string name;

        public ObservableTimer(
            string name,
            TimeSpan dueTime,
            TimeSpan period,
            bool reduceDueTimeOnOperationTook)
        {
            this.name = name;
            this.period = period;
            this.reduceDueTimeOnOperationTook = reduceDueTimeOnOperationTook;

            // Disposal disposes the timer under gate and nulls the field, which the callback
            // checks before disarming and again before rearming. A tick already past the first
            // check still delivers its value but does not schedule another.
            Anchors
                .Add(
                    Disposable.Create(() =>
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Stopping timer {this}");
                        }

                        lock (gate)
                        {
                            if (Log.IsDebugEnabled)
                            {
                                Log.Debug($"Stopping timer {this}, internal timer: {internalTimer}");
                            }

                            var localTimer = internalTimer;
                            localTimer?.Dispose();
                            internalTimer = null;
                        }
                    }));
            timerLazyName = new Lazy<string>(() =>
            {
                // The "|" separator is added only when a name is given; a null or empty name is
                // used as is.
                var formattedName = string.IsNullOrEmpty(name) ? name : $"|{name}";
                return dueTime == TimeSpan.Zero
                    ? $"Timer {formattedName} (every {period.TotalMilliseconds}ms)"
                    : $"Timer {formattedName} (due {dueTime.TotalMilliseconds}ms, every {period.TotalMilliseconds}ms)";
            });
            
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Initializing timer {this}");
            }

            // An infinite period makes the timer fire once after dueTime; repetition comes only
            // from the callback calling Change.
            internalTimer = new Timer(TimerCallback, default, dueTime, TimeSpan.FromMilliseconds(-1));
        }

        public string TimerName => name;

        private void TimerCallback(object state)
        {
            var elapsed = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Timer|{this}] Timer triggered, unsubscribing interval");
                }

                lock (gate)
                {
                    if (internalTimer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[Timer|{this}] Internal timer disposed, exiting");
                        }

                        return;
                    }

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[Timer|{this}] Stopping timer to prevent triggering it in the middle of an operation");
                    }

                    // Disarm first so a slow subscriber cannot cause a second firing while this
                    // one is still delivering.
                    internalTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                
                var timestampStart = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Timer|{this}] Reporting triggered timer");
                }

                timerFinished.OnNext(intervalId++);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Timer|{this}] Triggered timer reported");
                }
                
                // Converts Stopwatch ticks to seconds; the float cast keeps only about seven
                // significant digits.
                elapsed = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timestampStart) / Stopwatch.Frequency);

                lock (gate)
                {
                    if (internalTimer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[Timer|{this}] Internal timer disposed, exiting");
                        }

                        return;
                    }
                    
                    // Example: with a 1000ms period and handlers taking 300ms, the next firing is
                    // due in 700ms. If the handlers took 1500ms, the value clamps to 0 and the
                    // timer fires at once. Without the flag it is always 1000ms.
                    var remainingPeriod = TimeSpan.FromMilliseconds(
                        reduceDueTimeOnOperationTook 
                            ? Math.Max(0, period.TotalMilliseconds - elapsed.TotalMilliseconds) 
                            : period.TotalMilliseconds);
                    
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[Timer|{this}] Resuming execution (due time: {remainingPeriod})");
                    }
                    // A zero period disables periodic signalling, so this schedules exactly one
                    // more firing, keeping the rearm-per-tick cycle.
                    internalTimer.Change(remainingPeriod, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled)
                {
                    Log.Warn($"[Timer|{this}] Exception during timer processing", ex);
                }
                // OnError terminates the subject, so later ticks reach no one. The timer is also
                // left disarmed if the exception occurred before the rearm.
                timerFinished.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Timer|{this}] Timer callback took {elapsed.TotalMilliseconds}ms");
                }
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Each subscription is wrapped with Synchronize on the same gate, so observer calls
            // are serialized with disposal and rearming.
            return timerFinished.Synchronize(gate).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder toStringBuilder)
        {
            base.FormatToString(toStringBuilder);
            toStringBuilder.Append(timerLazyName.Value);
        }
    }
}
