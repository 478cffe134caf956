/*
 * Emits a rising tick counter from a System.Threading.Timer that fires once and is re-armed only
 * after every subscriber has handled the tick, so ticks never overlap. The constructor registers
 * timer disposal with Anchors before starting the timer. Tick stops the timer under gate, raises
 * OnNext, then re-arms it for the interval, less the handler's run time when measuring is on. The
 * same gate is taken by Tick, by the disposal action and by Subscribe's Synchronize. Disposal sets
 * timer to null under that lock, so a running tick sees this and does not re-arm. An exception
 * during a tick goes to subscribers as OnError, and the timer stays stopped.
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
    internal sealed class IntervalObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(IntervalObservable).PrepareLogger();
        private readonly TimeSpan intervalBetweenCalls;
        private readonly bool measureExecutionTime;
        private readonly ISubject<long> tickSubject = new Subject<long>();
        private readonly object gate = new();
        private readonly Lazy<string> nameProvider;
        private long id;
        private Timer? timer;
        private readonly string timerName;

        public IntervalObservable(
            [CanBeNull] string name,
            TimeSpan periodBetweenTicks, TimeSpan intervalBetweenCalls, bool measureExecutionTime)
        {
            // The action reads timer under the lock when disposal runs, so it disposes whichever
            // timer is current then, not the one existing at construction.
            Disposable.Create(() =>
            {
                Log.Debug(() => $"Disposing {this}");
                lock (gate)
                {
                    Log.Debug(() => $"[{this}] Disposing timer {timer}");
                    timer?.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);

            this.intervalBetweenCalls = intervalBetweenCalls;
            this.measureExecutionTime = measureExecutionTime;
            // A null or empty name yields that value unchanged; otherwise it yields " (timer name:
            // X)", which FormatToString appends.
            nameProvider = new Lazy<string>(() => string.IsNullOrEmpty(name) ? name : $" (timer name: {name})");
            timerName = name;
            
            
            Log.Debug(() => $"[{this}] Starting timer");
            // periodBetweenTicks is only the first delay; a period of -1 ms makes the timer
            // one-shot, and Tick re-arms it each time.
            timer = new Timer(Tick, null, periodBetweenTicks, TimeSpan.FromMilliseconds(-1));
        }

        public string TimerName => timerName;

        private void Tick(object state)
        {
            var executionTime = TimeSpan.Zero;
            var swTicks = default(long);

            try
            {
                Log.Debug(() => $"[{this}] Tick");
                
                // stop timer - any work must be done "sequentially"
                lock (gate)
                {
                    // A null timer means disposal already ran, so no tick is emitted.
                    if (timer == null)
                    {
                        Log.Debug(() => $"[{this}] Timer is not configured");
                        return;
                    }
                    Log.Debug(() => $"[{this}] Stopping timer");
                    // Halting the timer before any work prevents a second callback from starting
                    // while subscribers are still running.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                swTicks = Stopwatch.GetTimestamp();

                // id++ yields 0, 1, 2 and so on; the one-shot timer means no two ticks increment
                // it at once.
                Log.Debug(() => $"[{this}] Calling Tick subscriptions");
                // do actual work
                tickSubject.OnNext(id++);

                Log.Debug(() => $"[{this}] Starting timer");
                
                // The elapsed stopwatch ticks divided by Frequency give seconds; the float cast
                // keeps the fraction.
                executionTime = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - swTicks) / Stopwatch.Frequency);
                
                // but restart only if was not disposed recently
                lock (gate)
                {
                    if (timer == null)
                    {
                        Log.Debug(() => $"[{this}] Timer was not configured, finishing");
                        return;
                    }
                    // For example, with a 1000 ms interval and 300 ms of work, measuring gives 700
                    // ms; 1500 ms of work clamps to 0 and fires at once; without measuring, the
                    // delay is always 1000 ms.
                    var intervalTillNextCall = TimeSpan.FromMilliseconds(
                        measureExecutionTime ? Math.Max(0, intervalBetweenCalls.TotalMilliseconds - executionTime.TotalMilliseconds) : intervalBetweenCalls.TotalMilliseconds);
                    Log.Debug(() => $"[{this}] Configuring next tick to be fired in {intervalTillNextCall}");
                    // A zero period again means a single fire, so only Tick schedules the next
                    // one.
                    timer.Change(intervalTillNextCall, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                Log.Warn($"[{this}] Failure during tick", ex);
                tickSubject.OnError(ex);
            }
            finally
            {
                Log.Debug(() => $"[{this}] Finished in {executionTime.TotalMilliseconds:F0}ms");
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Each subscriber receives calls under gate, so its handler and disposal or re-arming
            // cannot run at the same time.
            var synchronizedTickObservable = tickSubject.Synchronize(gate);
            return synchronizedTickObservable.Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(nameProvider.Value);
        }
    }
}
