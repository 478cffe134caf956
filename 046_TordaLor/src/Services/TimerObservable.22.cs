/*
 * Emits an increasing tick index on a System.Threading.Timer that is re-armed as a one-shot after
 * every tick, so ticks never overlap. The callback suspends the timer, pushes the tick through the
 * subject, measures how long that took, and schedules the next tick. With noLag, the next wait is
 * shortened by that time. The gate lock is shared by the callback, subscriber delivery and
 * disposal. Disposal nulls the timer under the lock, and the callback checks for that both before
 * and after sending a tick. A callback exception is sent to subscribers as OnError.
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
    internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof (TimerObservable).PrepareLogger();
        private readonly TimeSpan interval;
        private readonly bool noLagEnabled;
        private readonly ISubject<long> ticks;
        private readonly object gate;
        private readonly Lazy<string> description;
        private long tickIndex;
        private Timer timer;
        private readonly string timerName;

        public TimerObservable(string name, TimeSpan dueTime, TimeSpan period, bool noLag)
        {
            ticks = new Subject<long>();
            gate = new object();
            timerName = name;
            // The description is built once, on the first ToString, and only then formats dueTime
            // and period.
            description = new Lazy<string>(() => {
                return $"{(string.IsNullOrEmpty(name) ? "No name specified" : $"Name: {name}")} " +
                       $"Due time - {dueTime.TotalMilliseconds:F0}ms, " +
                       $"Period - {period.TotalMilliseconds:F0}ms";
            });
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[ReactiveTimer] ({this}) Initializing");
            }
            interval = period;
            noLagEnabled = noLag;
            // An infinite period means the timer fires once after dueTime. Later firings come only
            // from the callback re-arming it.
            timer = new Timer(HandleTimerCallback, null, dueTime, TimeSpan.FromMilliseconds(-1));
            // The cleanup runs when Anchors is disposed. Nulling the timer inside the gate is the
            // signal the callback checks to stop.
            Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[ReactiveTimer] ({this}) Disposing timer");
                }
                lock (gate)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[ReactiveTimer] ({this}) Disposing, current status: {timer}");
                    }
                    timer?.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
        }

        public string TimerName { get => timerName; }

        private void HandleTimerCallback(object state)
        {
            var executionTime = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[ReactiveTimer] ({this}) Trigger event fired, suspending timer");
                }
                lock (gate)
                {
                    // A null timer means disposal already ran, so no tick is sent.
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[ReactiveTimer] ({this}) Cancellation requested");
                        }
                        return;
                    }
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[ReactiveTimer] ({this}) Suspending timer");
                    }
                    // Stops further callbacks while subscribers handle this tick, so a slow
                    // subscriber cannot cause overlapping ticks.
                    timer.Change(-1, -1);
                }
                var tickStartedAt = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[ReactiveTimer] ({this}) Sending tick");
                }
                // The first tick sent is 0. The index is only advanced here, while the timer is
                // suspended.
                ticks.OnNext(tickIndex++);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[ReactiveTimer] ({this}) Sending tick - DONE");
                }
                // Measures the time from just before OnNext to just after it returns, which covers
                // the subscribers' work through Synchronize.
                executionTime = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - tickStartedAt) / (float)Stopwatch.Frequency);
                lock (gate)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[ReactiveTimer] ({this}) Cancellation was requested.");
                        }
                        return;
                    }
                    // Example: with an interval of 1000ms and 300ms spent on the tick, noLag waits
                    // 700ms. If the tick took 1200ms, the wait is clamped to 0 and the next tick
                    // fires at once. Without noLag the wait is always 1000ms.
                    var nextUpdateDueTime = TimeSpan.FromMilliseconds(noLagEnabled ? Math.Max(0, interval.TotalMilliseconds - executionTime.TotalMilliseconds) : interval.TotalMilliseconds);
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[ReactiveTimer] ({this}) Next tick expectation: {nextUpdateDueTime}");
                    }
                    // A zero period makes this another single firing, keeping the
                    // one-tick-at-a-time cycle.
                    timer.Change(nextUpdateDueTime, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled)
                {
                    Log.Warn($"[ReactiveTimer] ({this}) Callback exception", ex);
                }
                // OnError ends the subject, and the timer is not re-armed because the Change call
                // was skipped.
                ticks.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[ReactiveTimer] ({this}) Tick action took {executionTime.TotalMilliseconds:F0}ms");
                }
            }
        }

        [NotNull]
        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Each observer call takes the gate, so disposal waits until a running subscriber
            // returns.
            return ticks.Synchronize(gate).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder stringBuilder)
        {
            base.FormatToString(stringBuilder);
            stringBuilder.Append(description.Value);
        }
    }
}
