/*
 * Produces an observable stream of tick counts 0, 1, 2 and so on, driven by a one-shot
 * System.Threading.Timer that is re-armed after each tick, so ticks never overlap. OnTimerTick
 * stops the timer under gate, pushes the next index to subscribers, measures how long they took,
 * then re-arms the timer for the full period or, when compensating, for the period minus that
 * time. Disposal is registered through Anchors and sets the timer to null under the same gate.
 * Both locked halves of a tick check for null, so a tick that races disposal exits without
 * re-arming.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class PeriodicTimerSource : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(PeriodicTimerSource).PrepareLogger();
        private readonly TimeSpan period;
        private readonly bool compensateProcessingTime;
        private readonly ISubject<long> subject;
        private readonly object gate;
        private readonly Lazy<string> description;
        private long tickIndex;
        private Timer timer;
        private readonly string timerName;

        public PeriodicTimerSource(string timerName, TimeSpan dueTime, TimeSpan period, bool compensateProcessingTime)
        {
            subject = new Subject<long>();
            gate = new object();

            description = new Lazy<string>(
                () =>
                {
                    // A null or empty name is kept as is, so the description then starts with an
                    // empty segment.
                    var name = string.IsNullOrEmpty(timerName) ? timerName : "timerName " + timerName;
                    return dueTime == TimeSpan.Zero
                        ? $"{name}, interval: {period.TotalMilliseconds}ms"
                        : $"{name}, initialInterval: {dueTime.TotalMilliseconds}ms, interval: {period.TotalMilliseconds}ms";
                });
            this.timerName = timerName;

            if (Log.IsDebugEnabled)
                Log.Debug($"Initializing {this}...");

            this.period = period;
            this.compensateProcessingTime = compensateProcessingTime;
            // The infinite period (-1 ms) makes the timer fire once; OnTimerTick re-arms it after
            // every tick.
            timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
            Anchors.Add(System.Reactive.Disposables.Disposable.Create(
                () =>
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug($"Disposing {this}...");
                    lock (gate)
                    {
                        if (Log.IsDebugEnabled)
                            Log.Debug($"Disposing {this}, timer: {timer}");
                        timer?.Dispose();
                        timer = null;
                    }
                }));
        }

        public string TimerName => timerName;

        private void OnTimerTick(object state)
        {
            TimeSpan elapsed = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled)
                    Log.Debug($"[{this}] Timer triggered");
                lock (gate)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                            Log.Debug($"[{this}] Timer change got ignored, object was disposed");
                        return;
                    }
                    if (Log.IsDebugEnabled)
                        Log.Debug($"[{this}] Stopping timer");
                    timer.Change(-1, -1);
                }
                long timestamp = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled)
                    Log.Debug($"[{this}] Notifying subscribers about tick");
                // Called outside the lock block, but each subscription made through Subscribe
                // takes gate while it handles the value, so disposal waits for a running handler.
                subject.OnNext(tickIndex++);
                if (Log.IsDebugEnabled)
                    Log.Debug($"[{this}] Notified subscribers about tick");
                // Timestamp ticks divided by Stopwatch.Frequency give seconds; for example,
                // 2,000,000 ticks at 10,000,000 Hz is 0.2 s.
                elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - timestamp) / (float)Stopwatch.Frequency);
                lock (gate)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                            Log.Debug($"[{this}] Restarting timer got skipped, object was disposed");
                        return;
                    }
                    // Example: with a period of 1000 ms and handlers taking 300 ms, compensation
                    // gives 700 ms and no compensation gives 1000 ms; handlers slower than the
                    // period clamp the delay to 0, so the next tick fires at once.
                    TimeSpan nextDue = TimeSpan.FromMilliseconds(compensateProcessingTime ? Math.Max(0.0, period.TotalMilliseconds - elapsed.TotalMilliseconds) : period.TotalMilliseconds);
                    if (Log.IsDebugEnabled)
                        Log.Debug($"[{this}] Restarting timer, triggering in {nextDue}...");
                    // A zero period keeps the timer one-shot, so the next tick goes through the
                    // same stop, notify and re-arm cycle.
                    timer.Change(nextDue, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled)
                    Log.Warn($"[{this}] Got Exception on timer tick", ex);
                // Any exception, including one thrown by a subscriber, errors the subject; a throw
                // before Change leaves the timer un-armed, so the stream ends.
                subject.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled)
                    Log.Debug($"[{this}] Tick is completed, processing took {elapsed.TotalMilliseconds:f8}ms");
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            return subject.Synchronize(gate).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(description.Value);
        }
    }
}
