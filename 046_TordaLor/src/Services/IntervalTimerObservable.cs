/*
 * Produces an increasing sequence number (0, 1, 2, …) on a subject each time a one-shot timer
 * fires, and re-arms the timer only after subscribers have handled the value, so ticks never
 * overlap. The shared gate lock guards the timer reference for the callback and for disposal, and
 * it also serializes deliveries to subscribers. Disposal nulls the timer under that lock, and the
 * callback checks for null before stopping or re-arming it.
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
    internal sealed class IntervalTimerObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(IntervalTimerObservable).PrepareLogger();
        
        private readonly TimeSpan period;
        private readonly bool staticInterval;
        private readonly ISubject<long> subject = new Subject<long>();
    
        private readonly object gate = new object();
        private readonly Lazy<string> toStringLazy;

        /// <summary>
        /// Only TimerCallback changes this, and because the timer is re-armed only after a tick
        /// completes, no two ticks run at once.
        /// </summary>
        private long sequence;
        private Timer timer;
        private readonly string name;

        public IntervalTimerObservable(
            string name,
            TimeSpan dueTime,
            TimeSpan period,
            bool staticInterval)
        {
            this.period = period;
            this.staticInterval = staticInterval;
            this.name = name;
            // An infinite period makes the first firing one-shot; every later firing is scheduled
            // by TimerCallback.
            timer = new Timer(TimerCallback, default, dueTime, TimeSpan.FromMilliseconds(Timeout.Infinite));
            toStringLazy = new Lazy<string>(() => BuildName(name, dueTime, period));
            
            // Disposing takes the same gate that Synchronize uses, so it waits for any
            // notification currently being delivered to finish.
            Disposable.Create(() =>
            {
                lock (gate)
                {
                    if (timer == null)
                    {
                        return;
                    }
                    timer.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
        }

        public string TimerName => name;

        private static string BuildName(string name, TimeSpan dueTime, TimeSpan period)
        {
            // A null or empty name is left as is and gives a display like "[] (500ms)".
            var displayName = string.IsNullOrEmpty(name) ? name : "Timer " + name;
            return dueTime == TimeSpan.Zero
                ? $"[{displayName}] ({period.TotalMilliseconds:F0}ms)"
                : $"[{displayName}] ({dueTime.TotalMilliseconds:F0}ms, {period.TotalMilliseconds:F0}ms)";
        }

        private void TimerCallback(object state)
        {
            var elapsed = TimeSpan.Zero;
            try
            {
                lock (gate)
                {
                    if (timer == null)
                    {
                        return; // disposed
                    }
                    // Stopping the timer first keeps it stopped while subscribers run; if they
                    // throw, it is never re-armed and OnError ends the sequence.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            
                var timestamp = Stopwatch.GetTimestamp();
            
                subject.OnNext(sequence++);
            
                // Measures how long the subscribers took to handle the value.
                elapsed = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - timestamp) / Stopwatch.Frequency);
                lock (gate)
                {
                    if (timer == null)
                    {
                        return; // disposed
                    }

                    // With staticInterval set, handler time is taken out of the period: with a
                    // period of 1000ms, a 300ms handler gives 700ms and a 1200ms handler gives 0.
                    // Otherwise the full period is counted from the end of the handler.
                    var nextPromise = TimeSpan.FromMilliseconds(
                        staticInterval
                            ? Math.Max(0, period.TotalMilliseconds - elapsed.TotalMilliseconds)
                            : period.TotalMilliseconds);
                    // A period of zero makes this a single firing, so each tick schedules only the
                    // next one.
                    timer.Change(nextPromise, TimeSpan.Zero);
                }
            }
            catch (Exception ex) {
                subject.OnError(ex);
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            return subject
                .Synchronize(gate)
                .Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder context)
        {
            base.FormatToString(context);
            context.Append(toStringLazy.Value);
        }
    }
}
