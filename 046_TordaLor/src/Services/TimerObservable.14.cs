/*
 * Exposes a timer as an IObservable<long> that emits a counter, 0, 1, 2 and so on, after an
 * initial delay and then at a set interval. The underlying System.Threading.Timer is one-shot:
 * each callback pauses it, pushes the counter to subscribers, then re-arms it, optionally
 * shortening the wait by the time subscribers took, so one delivery finishes before the next is
 * scheduled. syncObject guards pausing, re-arming, the disposal registered on Anchors and the
 * synchronized subscriptions, so disposal waits for a delivery in progress and a later callback
 * finds a null timer and stops.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

        private readonly TimeSpan duration;
        private readonly bool adjustToExecutionDuration;
        private readonly ISubject<long> onTimerSubject = new Subject<long>();
        private readonly object syncObject = new object();
        private readonly Lazy<string> toStringValue;

        private long sessionId;
        private Timer timer;
        private readonly string timerName;

        public TimerObservable(string name, TimeSpan initialDelay, TimeSpan interval, bool value)
        {
            this.timerName = name;
            this.duration = interval;

            // With name "poll", no initial delay and a 500 ms interval this yields "+poll,
            // ~500ms"; an empty name stays empty.
            this.toStringValue = new Lazy<string>(
                () => $"{(string.IsNullOrEmpty(name) ? name : $"+{name}")}, {(initialDelay == TimeSpan.Zero ? $"~{interval.TotalMilliseconds}ms" : $"~{initialDelay.TotalMilliseconds}ms, ~{interval.TotalMilliseconds}ms")}");

            if (Log.IsDebugEnabled) Log.Debug($"Created new timer: {this}");

            this.adjustToExecutionDuration = value;

            // A period of -1 ms makes the timer fire once; OnTimerElapsed re-arms it after each
            // tick.
            this.timer = new Timer(OnTimerElapsed, null, initialDelay, TimeSpan.FromMilliseconds(-1));

            Disposable.Create(
                () =>
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Attempting to dispose timer {this}");

                    lock (syncObject)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"Disposing timer {this}, timer: {timer}");

                        timer?.Dispose();
                        timer = null;
                    }
                }).AddTo(Anchors);
        }

        public string TimerName => timerName;

        private void OnTimerElapsed(object state)
        {
            var executionDuration = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled) Log.Debug($"Timer {this} elapsed, stopping it");
                lock (syncObject)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"Timer {this} is already disposed");
                        return;
                    }

                    if (Log.IsDebugEnabled) Log.Debug($"Pausing timer {this}");
                    // Stopping first keeps the timer silent while subscribers run, however long
                    // they take.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                var sw = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled) Log.Debug($"Sending notification for timer {this}");
                onTimerSubject.OnNext(sessionId++);
                if (Log.IsDebugEnabled) Log.Debug($"Notification for {this} was sent");
                // Elapsed stopwatch ticks divided by Frequency gives seconds.
                executionDuration = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - sw) / Stopwatch.Frequency);
                lock (syncObject)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"Timer {this} is already disposed");
                        return;
                    }

                    // With a 1000 ms interval and 300 ms spent in subscribers, adjusted mode waits
                    // 700 ms; at 1500 ms spent it clamps to 0.
                    var nextTick = TimeSpan.FromMilliseconds(adjustToExecutionDuration ? Math.Max(0, duration.TotalMilliseconds - executionDuration.TotalMilliseconds) : duration.TotalMilliseconds);
                    if (Log.IsDebugEnabled) Log.Debug($"Resuming timer {this}, next tick in: {nextTick}");
                    // A zero period again means one shot, so the next callback repeats this cycle.
                    timer.Change(nextTick, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled) Log.Warn($"Error occurred on timer {this}", ex);
                // Because the throw skipped re-arming, the timer stays paused and the subject ends
                // in error.
                onTimerSubject.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled) Log.Debug($"Timer {this} activation completed (duration: {executionDuration.TotalMilliseconds}ms)");
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            return onTimerSubject.Synchronize(syncObject).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(toStringValue.Value);
        }
    }
}
