/*
 * Emits an increasing tick index to subscribers from a one-shot System.Threading.Timer that is
 * re-armed only after each tick finishes, so ticks never overlap. After the initial delay, each
 * callback disarms the timer under a lock and pushes the index through a subject. It then
 * schedules the next tick either a full period later or, with stableRate, the period minus the
 * time the subscribers took. Disposal nulls the timer under the same lock, and each callback
 * checks for that before touching the timer.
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
    internal sealed class TimerTickObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(TimerTickObservable).PrepareLogger();

        private readonly TimeSpan period;
        private readonly bool stableRate;
        private readonly ISubject<long> sink = new Subject<long>();
        private readonly object gate = new();
        private readonly Lazy<string> description;
        /// <summary>
        /// Holds the tick counter sent to subscribers; the first tick carries 0.
        /// </summary>
        private long tickIndex;
        private Timer? timer;
        private readonly string timerName;

        public TimerTickObservable(string timerName, TimeSpan delay, TimeSpan period, bool stableRate)
        {
            description = new Lazy<string>(() =>
            {
                // A null or empty name is kept as is, so the text then starts with the delay or
                // period part.
                var name = string.IsNullOrEmpty(timerName) ? timerName : $"TimerName: `{timerName}`";
                // For example, delay 0 and period 500 gives text ending in "Period: 500ms", while
                // a nonzero delay adds a Delay part before it.
                return delay == TimeSpan.Zero
                    ? $"{name} Period: {period.TotalMilliseconds}ms"
                    : $"{name} Delay: {delay.TotalMilliseconds}ms, " +
                      $"Period: {period.TotalMilliseconds}ms";
            });

            Log.Debug(() => $"[{this}] Creating SerialSchedulerTimer..");
            // The cleanup is added to Anchors and takes the same lock as the callback, so a tick
            // in progress then finds a null timer and stops instead of re-arming.
            Disposable.Create(() =>
            {
                Log.Debug(() => $"[{this}] Disposing SerialSchedulerTimer");
                lock (gate)
                {
                    Log.Debug(() => $"[{this}] Disposing timer: {timer}");
                    timer?.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);

            this.period = period;
            this.timerName = timerName;
            this.stableRate = stableRate;

            // A period of -1 ms means infinite, so the timer fires once after the delay and
            // HandleTimerTick re-arms it each time.
            timer = new Timer(HandleTimerTick, null, delay, TimeSpan.FromMilliseconds(-1));
        }

        public string TimerName => timerName;

        private void HandleTimerTick(object state)
        {
            var processingTime = TimeSpan.Zero;
            try
            {
                Log.Debug(() => $"[{this}] Acquired timer lock.");

                lock (gate)
                {
                    if (timer == null)
                    {
                        Log.Debug(() => $"[{this}] Timer is already disposed");
                        return;
                    }

                    Log.Debug(() => $"[{this}] [START] Disabling timer");

                    // makes sure the timer of the current execution will not fire until it's enabled again
                    // (this is a protection against hanging the machine when async operations are started and run for a while and the timer keeps firing)
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                    Log.Debug(() => $"[{this}] [DONE] Disabling timer");
                }

                var timestamp = Stopwatch.GetTimestamp();
                Log.Debug(() => $"[{this}] OnNext for subscribers - [START]");

                // Each subscription made through Subscribe takes gate while it delivers, so
                // disposal waits for a handler that is running.
                sink.OnNext(tickIndex++);
                Log.Debug(() => $"[{this}] OnNext for subscribers - [DONE]");
                processingTime = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timestamp) / Stopwatch.Frequency);

                lock (gate)
                {
                    if (timer == null)
                    {
                        Log.Debug(() => $"[{this}] Timer is already disposed");
                        return;
                    }

                    // For example, with a period of 1000 ms and 300 ms of processing, stableRate
                    // gives 700 ms; with 1200 ms of processing it gives 0 and fires at once.
                    // Without stableRate the delay is always 1000 ms.
                    var delayDue = TimeSpan.FromMilliseconds(stableRate
                        ? Math.Max(0, period.TotalMilliseconds - processingTime.TotalMilliseconds)
                        : period.TotalMilliseconds);
                    Log.Debug(() => $"[{this}] [START] Enanling timer with due {delayDue}");
                    // A zero period keeps the timer one-shot until the next callback re-arms it.
                    timer.Change(delayDue, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                Log.Warn(() => $"[{this}] Unhandled exception", ex);
                // The re-arm step was skipped, so the timer stays disarmed and ticks end with this
                // error.
                sink.OnError(ex);
            }
            finally
            {
                Log.Debug(() => $"[{this}] Releasing timer lock, processingTime: {processingTime.TotalMilliseconds:F1}ms");
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Synchronizing on gate serializes delivery to observers with disarming, re-arming and
            // disposal.
            return sink.Synchronize(gate).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder stringBuilder)
        {
            base.FormatToString(stringBuilder);
            stringBuilder.Append(description.Value);
        }
    }
}
