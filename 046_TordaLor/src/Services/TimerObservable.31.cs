/*
 * Publishes an increasing tick count, starting at 0, from a thread-pool timer that fires once and
 * is rearmed after each tick, so ticks never overlap. Each tick disarms the timer under syncRoot,
 * emits through the subject, measures how long delivery took, then rearms under the lock.
 * Disposal, registered in Anchors, disposes the timer and clears the field under the same lock,
 * and ticks check that field to stop. Subscribers receive values through Synchronize on syncRoot,
 * so delivery and disposal wait for each other.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

        private readonly TimeSpan interval;
        private readonly bool substractTickTimeFromNextCall;
        private readonly ISubject<long> subject = new Subject<long>();
        private readonly object syncRoot = new();
        private readonly Lazy<string> name;
        private long tick;
        private System.Threading.Timer timer;
        private readonly string timerName;

        public TimerObservable(string timerName, TimeSpan dueTime, TimeSpan interval, bool substractTickTimeFromNextCall)
        {
            this.timerName = timerName;
            // Built on first formatting: a name with a nonzero due time reads like "Timer
            // A/1000ms/500ms", and the due-time part is left out when it is zero.
            name = new Lazy<string>(
                () => (string.IsNullOrEmpty(timerName) ? timerName : "Timer " + timerName) + $"/{interval.TotalMilliseconds}ms" +
                      (dueTime == TimeSpan.Zero ? "" : $"/{dueTime.TotalMilliseconds}ms"));

            Log.Debug(() => $"[{this}] Creating instance");

            this.interval = interval;
            this.substractTickTimeFromNextCall = substractTickTimeFromNextCall;
            // A period of -1 ms turns off periodic firing, so the first callback comes after
            // dueTime and each later one only when ProcessTickSafe rearms it.
            this.timer = new System.Threading.Timer(ProcessTickSafe, state: null, dueTime: dueTime, period: TimeSpan.FromMilliseconds(-1));

            Disposable.Create(() =>
            {
                Log.Debug(() => $"[{this}] Disposing instance");
                lock (syncRoot)
                {
                    Log.Debug(() => $"[{this}] Disposing timer: {timer}");
                    timer?.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
        }

        public string TimerName => timerName;

        private void ProcessTickSafe(object p)
        {
            // Holds the measured tick duration and shadows the field; if an exception comes before
            // the measurement it stays zero, so the final log reports 0ms.
            var timer = TimeSpan.Zero;
            try
            {
                Log.Debug(() => $"[{this}] Timer tick invoked");

                lock (syncRoot)
                {
                    if (this.timer == null)
                    {
                        Log.Debug(() => $"[{this}] Timer already disposed");
                        return;
                    }

                    Log.Debug(() => $"[{this}] Disabling timer immediately");
                    this.timer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                var startedAt = Stopwatch.GetTimestamp();

                Log.Debug(() => $"[{this}] Timer action - STARTING");
                subject.OnNext(tick++);
                Log.Debug(() => $"[{this}] Timer action - FINISHED");

                timer = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startedAt) / (float) Stopwatch.Frequency);

                lock (syncRoot)
                {
                    if (this.timer == null)
                    {
                        Log.Debug(() => $"[{this}] Timer already disposed");
                        return;
                    }
                    // Example: with a 1000 ms interval and subtraction on, a 300 ms tick rearms
                    // after 700 ms, and a 1500 ms tick rearms at once because the result is
                    // floored at 0.
                    var nextInterval = TimeSpan.FromMilliseconds(
                        substractTickTimeFromNextCall
                            ? Math.Max(0, interval.TotalMilliseconds - timer.TotalMilliseconds)
                            : interval.TotalMilliseconds);
                    Log.Debug(() => $"[{this}] Restarting timer with interval {nextInterval}");
                    this.timer.Change(dueTime: nextInterval, period: TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                Log.Warn($"[{this}] Failed to process timer tick", ex);
                // Subscribers get the error, and the timer stays disarmed because it was disabled
                // before delivery, so no further ticks follow.
                subject.OnError(ex);
            }
            finally
            {
                Log.Debug(() => $"[{this}] Tick ended in {timer.TotalMilliseconds:F0}ms");
            }
        }
        
        public IDisposable Subscribe(IObserver<long> observer)
        {
            return subject.Synchronize(syncRoot).Subscribe(observer);
        }
        
        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(name.Value);
        }
    }
}
