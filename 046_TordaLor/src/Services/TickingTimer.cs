/*
 * Emits an increasing tick count to subscribers from a self-rescheduling one-shot timer. The first
 * tick fires after startIn. Each callback pauses the timer, pushes the next counter value, then
 * schedules one more shot after dueTime, optionally shortened by the time observers took. One lock
 * is shared by the callback, disposal and observer notifications, and disposal nulls the timer so
 * that a callback already running stops.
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
    internal sealed class TickingTimer : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(TickingTimer).PrepareLogger();

        private readonly TimeSpan dueTime;

        private readonly bool includeExecutionTime;
        private readonly ISubject<long> subject;
        private readonly object sync = new();
        private readonly Lazy<string> formatBuilder;
        private readonly string timerName;

        private long counter;
        private Timer timer;

        public TickingTimer(string timerName, TimeSpan startIn, TimeSpan dueTime, bool includeExecutionTime)
        {
            subject = new Subject<long>();

            var timerNameLocal = timerName;
            var startInLocal = startIn;
            var dueTimeLocal = dueTime;
            
            this.timerName = timerName;

            formatBuilder = new Lazy<string>(() =>
            {
                var name = string.IsNullOrEmpty(timerNameLocal) ? timerNameLocal : $" ~ {timerNameLocal}";
                var delay = startInLocal == TimeSpan.Zero ? string.Empty : $"{startInLocal.TotalMilliseconds:F0}ms><";
                return $"Ticking each{name}<{delay}{dueTimeLocal.TotalMilliseconds:F0}ms>";
            });

            this.dueTime = dueTimeLocal;
            this.includeExecutionTime = includeExecutionTime;

            // The timer is created paused and then started once after startIn. Its infinite period
            // makes every firing a single shot, so callbacks cannot overlap.
            timer = new Timer(OnTimerCallback, default, Timeout.InfiniteTimeSpan, TimeSpan.FromMilliseconds(-1));
            timer.Change(startInLocal, TimeSpan.FromMilliseconds(-1));

            // Disposal runs under the lock and clears the field, which the callback checks both
            // before and after notifying.
            Disposable.Create(() =>
            {
                lock (sync)
                {
                    if (timer is null)
                    {
                        return;
                    }

                    timer.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
        }

        public string TimerName => timerName;

        private void OnTimerCallback(object state)
        {
            var elapsed = TimeSpan.Zero;
            try
            {
                lock(sync)
                {
                    if (timer is null)
                    {
                        return;
                    }
                    
                    // Stopping the timer first prevents another firing while observers run,
                    // however long they take.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                var timestamp = Stopwatch.GetTimestamp();

                // The counter starts at zero and is advanced only here, in one callback at a time.
                subject.OnNext(counter++);
                elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - timestamp) / (float) Stopwatch.Frequency);

                lock (sync)
                {
                    if (timer is null)
                    {
                        return;
                    }
                    
                    // With includeExecutionTime, a 1000ms dueTime and 300ms spent in observers
                    // gives a 700ms delay; 1200ms spent is clamped to zero.
                    var delayMs = TimeSpan.FromMilliseconds(includeExecutionTime ? Math.Max(0, dueTime.TotalMilliseconds - elapsed.TotalMilliseconds) : dueTime.TotalMilliseconds);
                    timer.Change(delayMs, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                // An exception from an observer ends the sequence with OnError, and no further
                // shot is scheduled.
                subject.OnError(ex);
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Synchronize on the same lock serialises observer calls with the timer state changes.
            return subject.Synchronize(sync).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(formatBuilder.Value);
        }
    }
}
