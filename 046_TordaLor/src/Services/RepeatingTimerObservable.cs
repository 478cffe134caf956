/*
 * Sends a rising tick counter to subscribers from a System.Threading.Timer that runs as a one-shot
 * timer and is re-armed after each tick, so ticks never overlap. The constructor arms the first
 * tick after initialDelay. ExecuteTimer stops the timer under the gate lock, pushes the tick
 * through the subject, and then re-arms it for the interval, optionally minus the time the
 * handlers took. Disposal, registered in Anchors, disposes and nulls the timer under the same
 * lock. ExecuteTimer checks for that null before and after emitting, so a tick that is already in
 * flight exits quietly. Subscribers are synchronized on the same gate.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class RepeatingTimerObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(RepeatingTimerObservable).PrepareLogger();
        private readonly TimeSpan timerInterval;
        private readonly bool deductTimerExecDuration;
        private readonly ISubject<long> ticks = new Subject<long>();
        private readonly object gate = new object();
        private readonly Lazy<string> displayName;
        private long tickIndex;
        private Timer timer;

        public RepeatingTimerObservable([NotNull] string name, TimeSpan initialDelay, TimeSpan timerInterval, bool deductTimerExecDuration)
        {
            TimerName = name;

            displayName = new Lazy<string>(
                () =>
                {
                    // A null or empty name is kept as it is. For example, name "poll" with no
                    // delay and a 500ms interval gives "(Timer poll 500ms)", and with a 100ms
                    // delay it gives "(Timer poll 100ms/500ms)".
                    var timerName = string.IsNullOrEmpty(name) ? name : "Timer " + name;
                    return initialDelay == TimeSpan.Zero
                        ? $"({timerName} {timerInterval.TotalMilliseconds:F0}ms)"
                        : $"({timerName} {initialDelay.TotalMilliseconds:F0}ms/{timerInterval.TotalMilliseconds:F0}ms)";
                });

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Timer created");
            }
            
            this.timerInterval = timerInterval;
            // Disposal takes the gate so it cannot interleave with the checks and Change calls in
            // ExecuteTimer. It leaves timer null, which ExecuteTimer reads as a signal to stop.
            Disposable
                .Create(() =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Disposing timer: {timer}");
                    }
                    lock (gate)
                    {
                        timer?.Dispose();
                        timer = null;
                    }
                })
                .AddTo(Anchors);
            this.deductTimerExecDuration = deductTimerExecDuration;
            // A period of -1 ms equals Timeout.Infinite, so the timer fires once after
            // initialDelay. Later ticks exist only because ExecuteTimer re-arms it.
            timer = new Timer(ExecuteTimer, null, initialDelay, TimeSpan.FromMilliseconds(-1));
        }

        public string TimerName { get; }

        private void ExecuteTimer(object state)
        {
            var sw = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] ExecuteTimer");
                }
                lock (gate)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[{this}] Timer was changed or disposed in the meantime, exiting...");
                        }
                        return;
                    }
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Stopping timer for the duration of execution");
                    }
                    // Stopping the timer here keeps a slow tick from letting a second callback
                    // start while subscribers are still running.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                
                var startTick = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Sending Tick");
                }
                // tickIndex starts at 0 and is incremented without the lock. This works because
                // callbacks never overlap, since the timer is re-armed only after the tick is
                // sent.
                ticks.OnNext(tickIndex++);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Tick was sent");
                }
                // The timestamp difference divided by Stopwatch.Frequency gives the seconds that
                // subscribers spent handling the tick.
                sw = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startTick) / Stopwatch.Frequency);
                lock (gate)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[{this}] Timer was changed or disposed in the meantime, exiting...");
                        }
                        return;
                    }

                    // With a 1000ms interval and handlers taking 300ms, deduction gives 700ms. If
                    // handlers take 1500ms, the value is clamped to 0 and the next tick fires at
                    // once. Without deduction it is always 1000ms.
                    var nextInterval = TimeSpan.FromMilliseconds(deductTimerExecDuration ? Math.Max(0, (timerInterval - sw).TotalMilliseconds) : timerInterval.TotalMilliseconds);
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Calculated next timer iteration interval: {nextInterval}");
                    }
                    // A zero period disables periodic signaling, so this again arms a single shot.
                    timer.Change(nextInterval, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled)
                {
                    Log.Warn($"[{this}] Error occurred while executing timer, sw: {sw}", ex);
                }
                // The subject is ended with the error. The timer is not re-armed here, so no
                // further ticks follow.
                ticks.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Execution duration: {sw.TotalMilliseconds:F2}ms");
                }
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Observer callbacks run while holding gate, so disposal and the checks in
            // ExecuteTimer wait for any callback that is running.
            return ticks.Synchronize(gate).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(displayName.Value);
        }
    }
}
