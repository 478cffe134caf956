/*
 * Emits a count (0, 1, 2, …) to subscribers from a one-shot threading timer that is re-armed only
 * after each tick's subscribers return, so ticks never overlap. With fixedFrequency, the time
 * spent notifying is subtracted from the next wait. One lock object, gate, is shared by the tick
 * callback, the dispose action and each subscription's Synchronize. Disposal nulls the timer under
 * that lock, and the callback checks for this before and after notifying.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class IntervalTicker : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(IntervalTicker).PrepareLogger();

        private readonly TimeSpan period;
        private readonly bool fixedFrequency;
        private readonly ISubject<long> subject = new Subject<long>();
        private readonly object gate = new object();
        private readonly Lazy<string> description;
        private long cycle;
        private Timer timer;
        private readonly string name;

        public IntervalTicker([JetBrains.Annotations.NotNull] string timerName, TimeSpan initialDelay, TimeSpan period, bool fixedFrequency)
        {
            name = timerName;
            
            description = new Lazy<string>(() =>
            {
                var displayName = string.IsNullOrEmpty(timerName) ? timerName : "NoName" + timerName;
                return initialDelay == TimeSpan.Zero
                    ? $"({displayName}), period = {period.TotalMilliseconds:F1}ms"
                    : $"({displayName}), initialDelay = {initialDelay.TotalMilliseconds:F1}ms, period = {period.TotalMilliseconds:F1}ms";
            });
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] New timer created:");
            
            this.period = period;
            this.fixedFrequency = fixedFrequency;
            
            // A period of -1 ms makes the timer fire once, after initialDelay; each later tick is
            // scheduled by OnTimerTick.
            timer = new Timer(OnTimerTick, null, initialDelay, TimeSpan.FromMilliseconds(-1));
            
            // The dispose action is owned by Anchors and runs when this object is disposed.
            // Setting timer to null under gate is how an in-flight callback learns to stop.
            Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing timer");
                lock (gate)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing Timer instance: {timer}");
                    timer?.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
        }

        public string TimerName => name;

        private void OnTimerTick(object state)
        {
            var duration = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Started command execution");
                lock (gate)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer is disposed, ignoring same callback");
                        return;
                    }
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disabling repeats on timer");
                    // Stopping the timer before notifying keeps it from firing again while
                    // subscribers are still running.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                var timestamp = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Sending data to listeners");
                subject.OnNext(cycle++);
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] All listeners got data");
                // Elapsed Stopwatch ticks divided by Stopwatch.Frequency give seconds spent in
                // subscribers.
                duration = TimeSpan.FromSeconds(((float)(Stopwatch.GetTimestamp() - timestamp) / Stopwatch.Frequency));

                lock (gate)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer is disposed, skipping next execution");
                        return;
                    }
                    
                    // With period 1000 ms and 300 ms spent notifying, fixedFrequency waits 700 ms,
                    // otherwise 1000 ms. If notifying took 1200 ms, Math.Max clamps the wait to 0.
                    var delay = TimeSpan.FromMilliseconds(fixedFrequency ? Math.Max(0,period.TotalMilliseconds - duration.TotalMilliseconds) : period.TotalMilliseconds);
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Enabling repeats on timer, timeout = {delay}");
                    // A zero period with a finite due time makes the timer fire once, which keeps
                    // the one-shot, re-arm-per-tick pattern.
                    timer.Change(delay, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled) Log.Warn($"[{this}] Error during command execution", ex);
                // The exception goes to subscribers as OnError. If it was thrown before the
                // re-arm, the timer stays stopped.
                subject.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Execution finished in {duration.TotalMilliseconds:F1}ms");
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Synchronize on the same gate serializes observer callbacks with the timer's locked
            // sections.
            return subject.Synchronize(gate).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder stringBuilder)
        {
            base.FormatToString(stringBuilder);
            // The description is built lazily on the first ToString and then reused.
            stringBuilder.Append(description.Value);
        }
    }
}
