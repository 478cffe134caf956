/*
 * Emits a rising tick count (0, 1, 2, ...) to subscribers from a timer that is rearmed only after
 * each round of notifications finishes, so ticks never overlap. Each callback stops the timer,
 * notifies through the subject, measures how long that took and schedules the next one-shot
 * firing. Disposal through Anchors clears the timer under the same lock, and the callback checks
 * for that before notifying and again before rearming.
 */
using System;
using System.Diagnostics;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using ReactiveUI;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class TickObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(TickObservable).PrepareLogger();
        private readonly TimeSpan interval;
        private readonly bool fixInterval;
        private readonly ISubject<long> intervalPassed;
        private readonly object sync;
        private readonly Lazy<string> formatter;
        private long ticksCount;
        private Timer timer;

        public TickObservable(
            string name,
            TimeSpan dueTime,
            TimeSpan period,
            bool fixInterval)
        {
            intervalPassed = new Subject<long>();
            sync = new object();
            formatter = new Lazy<string>(() =>
            {
                var nameFormatter = string.IsNullOrEmpty(name) ? name : $"Named timer {name}";

                return dueTime == TimeSpan.Zero
                    ? $"{nameFormatter}, Interval: {period.TotalMilliseconds:F0}"
                    : $"{nameFormatter}, DueTime: {dueTime.TotalMilliseconds:F0}, Interval: {period.TotalMilliseconds:F0}";
            });
            TimerName = name;
            Anchors.Add(Disposable.Create(() =>
            {
                lock (sync)
                {
                    if (timer == null)
                    {
                        return;
                    }
                    timer.Dispose();
                    timer = null;
                }
            }));

            this.interval = period;
            this.fixInterval = fixInterval;
            // A period of -1 ms, which is infinite, makes this first firing one-shot; the callback
            // schedules each later firing itself.
            timer = new Timer(OnTimerCallback, null, dueTime, TimeSpan.FromMilliseconds(-1));
        }

        public string TimerName { get; }

        private void OnTimerCallback(object state)
        {
            var elapsedTime = TimeSpan.Zero;
            try
            {
                lock (sync)
                {
                    if (timer == null)
                    {
                        return;
                    }
                    // Stopping the timer first keeps a slow round of handlers from overlapping the
                    // next firing.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                var timeStamp = Stopwatch.GetTimestamp();
                intervalPassed.OnNext(ticksCount++);
                elapsedTime = TimeSpan.FromSeconds((double)(Stopwatch.GetTimestamp() - timeStamp) / Stopwatch.Frequency);

                lock (sync)
                {
                    if (timer == null)
                    {
                        return;
                    }
                    // With a 1000 ms interval and handlers taking 300 ms, fixInterval waits 700
                    // ms, so ticks stay 1000 ms apart. Otherwise it waits the full 1000 ms and
                    // ticks arrive every 1300 ms. Handlers over 1000 ms clamp the wait to 0.
                    var dueTime = fixInterval ? Math.Max(0, interval.TotalMilliseconds - elapsedTime.TotalMilliseconds) : interval.TotalMilliseconds;
                    timer.Change(TimeSpan.FromMilliseconds(dueTime), TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                // An exception from a subscriber skips the rearm, so the timer stays stopped after
                // the error is forwarded.
                intervalPassed.OnError(ex);
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Synchronize holds the sync lock around each notification, so disposal waits for a
            // running handler to return.
            return intervalPassed.Synchronize(sync).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(formatter.Value);
        }
    }
}
