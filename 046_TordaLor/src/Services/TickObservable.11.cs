/*
 * Emits a rising tick count (0, 1, 2, ...) from a one-shot System.Threading.Timer that is re-armed
 * only after each tick's subscribers return, so ticks never overlap. The constructor arms the
 * first shot at dueTime. HandleTimerTick then disarms the timer, publishes through the subject and
 * schedules the next shot a full period later, or with compensation the period minus the time
 * subscribers took. The gate lock is shared by the tick handler, the disposal anchor and every
 * subscription, and a null timer field signals that disposal has happened.
 */
using System;
using System.Diagnostics;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace TordaLor.Services
{
    internal sealed class TickObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(TickObservable).PrepareLogger();

        private readonly TimeSpan period;
        private readonly bool compensateExecutionTime;
        private readonly ISubject<long> subject;
        private readonly object gate;
        private readonly Lazy<string> description;
        /// <summary>
        /// Changed only by the tick handler, which publishes before it arms the next shot.
        /// </summary>
        private long tickIndex;
        private Timer timer;
        private readonly string timerName;

        public TickObservable(string timerName, TimeSpan dueTime, TimeSpan period, bool compensateExecutionTime)
        {
            this.subject = new Subject<long>();
            this.gate = new object();
            this.timerName = timerName;
            // Must exist before the debug log below, which formats this and so reads
            // description.Value. A null or empty timerName is used unchanged, so the text has no
            // name part, and a zero dueTime leaves the due time out.
            this.description = new Lazy<string>(() =>
            {
                string text = string.IsNullOrEmpty(timerName) ? timerName : StringLookup.GetString(36310) + timerName;
                if (dueTime == TimeSpan.Zero)
                {
                    return StringLookup.GetString(36380) + text + StringLookup.GetString(45973)
                           + period.TotalMilliseconds.ToString(StringLookup.GetString(47108))
                           + StringLookup.GetString(36383);
                }

                return StringLookup.GetString(36380) + text + StringLookup.GetString(45973)
                       + dueTime.TotalMilliseconds.ToString(StringLookup.GetString(47108))
                       + StringLookup.GetString(47145)
                       + period.TotalMilliseconds.ToString(StringLookup.GetString(47108))
                       + StringLookup.GetString(36383);
            });
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringLookup.GetString(35970)}{this}{StringLookup.GetString(36007)}");
            }
            this.period = period;
            this.compensateExecutionTime = compensateExecutionTime;
            // An infinite period (-1 ms) makes this a single shot at dueTime; HandleTimerTick arms
            // every later shot.
            this.timer = new Timer(new TimerCallback(this.HandleTimerTick), null, dueTime, TimeSpan.FromMilliseconds(-1.0));
            // Disposes and nulls the timer under the gate, so a tick already in progress sees null
            // at its next check and stops without re-arming a disposed timer.
            base.Anchors.Add(Disposable.Create(delegate ()
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringLookup.GetString(47287)}{this}{StringLookup.GetString(47341)}");
                }
                lock (this.gate)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{StringLookup.GetString(47287)}{this}{StringLookup.GetString(47378)}{this.timer}");
                    }
                    Timer currentTimer = this.timer;
                    if (currentTimer != null)
                    {
                        currentTimer.Dispose();
                    }
                    this.timer = null;
                }
            }));
        }

        public string TimerName
        {
            get
            {
                return this.timerName;
            }
        }

        private void HandleTimerTick(object state)
        {
            TimeSpan elapsed = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringLookup.GetString(36146)}{this}{StringLookup.GetString(36144)}");
                }
                lock (this.gate)
                {
                    if (this.timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"{StringLookup.GetString(36146)}{this}{StringLookup.GetString(36182)}");
                        }
                        return;
                    }
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{StringLookup.GetString(36146)}{this}{StringLookup.GetString(36280)}");
                    }
                    // Disarming before publishing keeps a slow subscriber from causing a second
                    // callback that overlaps this one.
                    this.timer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                long timestamp = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringLookup.GetString(36146)}{this}{StringLookup.GetString(36338)}");
                }
                // Post-increment, so the first tick delivers 0.
                this.subject.OnNext(this.tickIndex++);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringLookup.GetString(36146)}{this}{StringLookup.GetString(36393)}");
                }
                // Measures only the OnNext call, as Stopwatch ticks divided by
                // Stopwatch.Frequency.
                elapsed = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timestamp) / Stopwatch.Frequency);

                lock (this.gate)
                {
                    if (this.timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"{StringLookup.GetString(36146)}{this}{StringLookup.GetString(36421)}");
                        }
                        return;
                    }
                    // Example: with a 1000 ms period and subscribers taking 300 ms, the next shot
                    // comes after 700 ms with compensation and 1000 ms without; if they take 1200
                    // ms it is clamped to 0 and fires at once.
                    TimeSpan nextDueTime = TimeSpan.FromMilliseconds(this.compensateExecutionTime ? Math.Max(0.0, this.period.TotalMilliseconds - elapsed.TotalMilliseconds) : this.period.TotalMilliseconds);
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{StringLookup.GetString(36146)}{this}{StringLookup.GetString(41227)}{nextDueTime}");
                    }
                    // A zero period makes this another single shot, keeping one callback at a
                    // time.
                    this.timer.Change(nextDueTime, TimeSpan.Zero);
                }
            }
            catch (Exception exception)
            {
                if (Log.IsWarnEnabled)
                {
                    Log.Warn($"{StringLookup.GetString(36146)}{this}{StringLookup.GetString(41793)}", exception);
                }
                // An exception from a subscriber or from Change ends the subject with an error,
                // and because the re-arm step was not reached, ticking stops.
                this.subject.OnError(exception);
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringLookup.GetString(36146)}{this}{StringLookup.GetString(41971)}{elapsed.TotalMilliseconds.ToString(StringLookup.GetString(43775))}{StringLookup.GetString(43839)}");
                }
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Synchronize(gate) makes each observer callback take the same lock that guards
            // re-arming and disposal, so deliveries are serialized with both.
            return this.subject.Synchronize(this.gate).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(this.description.Value);
        }
    }
}
