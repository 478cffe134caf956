/*
 * Wraps a System.Threading.Timer as an IObservable<long> that emits an increasing tick count
 * starting at zero. The timer is always armed as one-shot: the first tick waits the constructor's
 * dueTime, then each callback disarms it, pushes the tick into a Subject and rearms it for the
 * next interval. Disposal nulls the timer under the shared sync lock, so a running callback stops
 * rescheduling.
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
        private readonly bool ignoreExecutionTime;
        private readonly ISubject<long> producer = new Subject<long>();
        private readonly object sync = new();
        private readonly Lazy<string> timerToString;
        private long counter;
        private Timer timer;
        private readonly string timerName;

        public TimerObservable(string timerName, TimeSpan dueTime, TimeSpan period, bool ignoreExecutionTime)
        {
            this.timerName = timerName;
            // The field takes the period, not the initial delay; the callback uses it as the
            // interval between ticks.
            this.dueTime = period;
            this.ignoreExecutionTime = ignoreExecutionTime;

            timerToString = new Lazy<string>(delegate
            {
                var timerNameString = string.IsNullOrEmpty(timerName) ? timerName : $"#{timerName}";
                if (dueTime == TimeSpan.Zero)
                {
                    return $"{timerNameString} ({period.TotalMilliseconds}ms)";
                }

                return $"{timerNameString} (start: {dueTime.TotalMilliseconds}ms, ival: {period.TotalMilliseconds}ms)";
            });
            Disposable.Create(() =>
                {
                    lock (sync)
                    {
                        timer?.Dispose();
                        timer = null;
                    }
                })
                .AddTo(Anchors);

            // An infinite period fires only once; every later tick comes from the callback
            // rearming the timer.
            timer = new Timer(OnTimerCallback, null, dueTime, TimeSpan.FromMilliseconds(-1));
        }

        public string TimerName => timerName;

        private void OnTimerCallback(object state)
        {
            var measurement = TimeSpan.Zero;
            try
            {
                lock (sync)
                {
                    // A null timer means the object was disposed, so this tick is dropped.
                    if (timer == null)
                    {
                        return;
                    }

                    timer.Change(-1, -1);
                }

                var startedAt = Stopwatch.GetTimestamp();

                producer.OnNext(counter++);
                measurement = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startedAt) / Stopwatch.Frequency);

                lock (sync)
                {
                    if (timer != null)
                    {
                        // Example with a 1000 ms interval: when ignoreExecutionTime is true and
                        // subscribers took 200 ms, the next tick waits 800 ms, and if they took
                        // 1500 ms it fires at once; when false it always waits 1000 ms after they
                        // finish.
                        var adjustedTimeSpan = TimeSpan.FromMilliseconds(ignoreExecutionTime ? Math.Max(0, dueTime.TotalMilliseconds - measurement.TotalMilliseconds) : dueTime.TotalMilliseconds);
                        timer.Change(adjustedTimeSpan, TimeSpan.Zero);
                    }
                }
            }
            catch (Exception ex)
            {
                producer.OnError(ex);
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Each observer call takes the sync lock, so it cannot overlap disposal or the
            // callback rearming the timer.
            return producer.Synchronize(sync).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder sb)
        {
            base.FormatToString(sb);
            sb.Append(timerToString.Value);
        }
    }
}
