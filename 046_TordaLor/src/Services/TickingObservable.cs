/*
 * Emits an increasing tick index on a one-shot System.Threading.Timer that is re-armed after each
 * tick, so ticks never overlap. The gate lock guards the timer field and, through Synchronize,
 * also serializes observer calls. Each tick halts the timer and publishes through the subject. It
 * then re-arms the timer for the period, optionally minus the time the subscribers took. Disposal
 * nulls the timer under the gate, which makes a pending or running tick skip its remaining work.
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
    internal sealed class TickingObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(TickingObservable).PrepareLogger();

        private readonly TimeSpan period;
        private readonly bool subtractProcessingTime;

        private readonly ISubject<long> ticks;
        private readonly object gate;
        private readonly Lazy<string> description;

        private long tickIndex;
        private Timer timer;

        private readonly string timerName;

        public TickingObservable(string name, TimeSpan dueTime, TimeSpan period, bool subtractProcessingTime)
        {
            ticks = new Subject<long>();
            gate = new();

            timerName = name;
            description = new Lazy<string>(() =>
            {
                // Example: the name "poll" with zero dueTime and a period of 500 gives "[#poll
                // x=500]", and a null or empty name gives no '#'.
                var nameSuffix = string.IsNullOrEmpty(name) ? name : "#" + name;
                if (dueTime == TimeSpan.Zero)
                {
                    return $"[{nameSuffix} x={period.TotalMilliseconds:F0}]";
                }

                return $"[{nameSuffix} x={dueTime.TotalMilliseconds:F0}, d={period.TotalMilliseconds:F0}]";
            });
            Log.Debug(() => $"[{this}] Initialized");

            this.period = period;
            this.subtractProcessingTime = subtractProcessingTime;
            // A period of -1 ms disables periodic firing, so the first callback runs once after
            // dueTime and onTimerTicked re-arms it.
            timer = new Timer(onTimerTicked, null, dueTime, TimeSpan.FromMilliseconds(-1));
            Disposable.Create(() =>
            {
                Log.Debug(() => $"[{this}] Timer disposal requested");
                lock (gate)
                {
                    Log.Debug(() => $"[{this}] Disposing timer: {timer}");
                    timer?.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
        }

        public string TimerName => timerName;

        private void onTimerTicked(object state)
        {
            var processingDuration = TimeSpan.Zero;
            try
            {
                Log.Debug(() => $"[{this}] OnTimerCanceled");

                lock (gate)
                {
                    if (timer == null)
                    {
                        Log.Debug(() => $"[{this}] Timer was already disposed, skipping tick event");
                        return;
                    }

                    Log.Debug(() => $"[{this}] Stopping timer and issuing OnNext");
                    // The timer is halted under the gate, and the null check above ensures a
                    // disposed timer is never touched.
                    timer.Change(-1, -1);
                }

                var timestamp = Stopwatch.GetTimestamp();
                Log.Debug(() => $"[{this}] Tick processing");
                ticks.OnNext(tickIndex++);
                Log.Debug(() => $"[{this}] Tick processing done");

                processingDuration = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timestamp) / Stopwatch.Frequency);
                lock (gate)
                {
                    if (timer == null)
                    {
                        Log.Debug(() => $"[{this}] Timer was already disposed, skipping dueTime reset event");
                        return;
                    }
                    // Example: a period of 1000 ms and 300 ms of processing give a 700 ms wait.
                    // With 1200 ms of processing the wait clamps to 0, so the next tick fires at
                    // once.
                    var dueTime = TimeSpan.FromMilliseconds(subtractProcessingTime
                        ? System.Math.Max(0d, period.TotalMilliseconds - processingDuration.TotalMilliseconds)
                        : period.TotalMilliseconds);
                    Log.Debug(() => $"[{this}] Resetting timer to {dueTime}");
                    // A zero period makes this a single callback, so every tick has to re-arm the
                    // timer itself.
                    timer.Change(dueTime, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                Log.Warn(() => $"[{this}] Exception", ex);
                // The error goes to subscribers. Because re-arming comes after OnNext, a throwing
                // tick leaves the timer stopped.
                ticks.OnError(ex);
            }
            finally
            {
                Log.Debug(() => $"[{this}] Finished in {processingDuration.TotalMilliseconds:F1}ms");
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Observer calls take the gate, so disposal waits for a running observer to finish.
            return ticks.Synchronize(gate).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(description.Value);
        }
    }
}
