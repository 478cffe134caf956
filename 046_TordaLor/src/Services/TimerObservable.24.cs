/*
 * Turns a one-shot System.Threading.Timer into an observable of increasing counts, re-armed by
 * hand after each tick. OnTick pauses the timer under gate, pushes the count to subscribers
 * outside the lock, and then schedules the next tick under gate. Disposal also takes gate and
 * nulls the timer, and every locked step checks for that null, so a tick racing with disposal
 * stops instead of re-arming. Subscribers receive values through the same gate, so disposal waits
 * for any notification still running.
 */
using System;
using System.Diagnostics;
using System.Reactive;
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
        private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

        private readonly TimeSpan interval;
        private readonly bool liveAdjust;
        private readonly ISubject<long> subject = new Subject<long>();
        private readonly object gate = new();
        private readonly Lazy<string> toStringValue;
        /// <summary>
        /// Running count that is pushed and then incremented, so the first value subscribers see is
        /// 0.
        /// </summary>
        private long ticks;
        private System.Threading.Timer timer;
        private readonly string timerName;

        public TimerObservable(
            [CanBeNull] string timerName,
            TimeSpan dueTime,
            TimeSpan interval,
            bool liveAdjust)
        {
            this.timerName = timerName;
            this.interval = interval;
            toStringValue = new Lazy<string>(() =>
            {
                var name = string.IsNullOrEmpty(timerName) ? timerName : $"[{GetHashCode()}]" + timerName;
                return (dueTime == TimeSpan.Zero) switch
                {
                    true => $"Timer {name} (accumulated {this.interval.TotalMilliseconds:F0} ms)",
                    false => $"Timer {name} (accumulated {dueTime.TotalMilliseconds:F0} ms, {this.interval.TotalMilliseconds:F0} ms)"
                };
            });
            if (Log.IsDebugEnabled) Log.Debug($"Initializing timer <{this}>");
            
            this.liveAdjust = liveAdjust;
            // A period of -1 ms makes the timer fire only once, after dueTime; each later firing
            // is scheduled by OnTick.
            timer = new System.Threading.Timer(OnTick, default, dueTime, TimeSpan.FromMilliseconds(-1));
            // The cleanup runs with the object's Anchors; setting timer to null is the signal
            // OnTick checks, and the null check makes a second run harmless.
            Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"Disposing timer <{this}>..");
                lock (gate)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Disposing timer <{this}>, timer: {timer}");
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

        private void OnTick(object state)
        {
            var ticksElapsed = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled) Log.Debug($"Tick received for timer {this}");
                lock (gate)
                {
                    if (timer is null)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"Timer {this} is disposed..");
                        return;
                    }
                    if (Log.IsDebugEnabled) Log.Debug($"Pausing timer {this}..");
                    // The timer is stopped while subscribers run, so a slow subscriber never leads
                    // to overlapping ticks.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                
                var tickStarted = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled) Log.Debug($"On tick async for {this}");
                // Called outside the lock, but Subscribe wraps delivery in Synchronize(gate), so
                // observers still run under gate.
                subject.OnNext(ticks++);
                if (Log.IsDebugEnabled) Log.Debug($"Subject {this} value pushed");
                
                // Measures how long the subscribers took, so that liveAdjust can subtract it from
                // the next wait.
                ticksElapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - tickStarted) * 1f / Stopwatch.Frequency);
                lock (gate)
                {
                    if (timer is null)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"Timer {this} is disposed..");
                        return;
                    }
                    
                    // With liveAdjust, an interval of 1000 ms and a handler that took 300 ms give
                    // a 700 ms wait, and a handler that took 1500 ms gives Max(0, -500) = 0, so
                    // the next tick fires at once; without it the full interval is always used.
                    var delta = liveAdjust
                        ? Math.Max(0, interval.TotalMilliseconds - ticksElapsed.TotalMilliseconds)
                        : interval.TotalMilliseconds;
                    var nextInterval = TimeSpan.FromMilliseconds(delta);
                    if (Log.IsDebugEnabled) Log.Debug($"Resuming timer <{this}> with interval={nextInterval}");
                    // A zero period again makes this a single firing, which keeps the
                    // pause-push-resume cycle going.
                    timer.Change(nextInterval, TimeSpan.Zero);
                }
            }
            catch (Exception e)
            {
                // An exception thrown by a subscriber skips the re-arm step, so the timer stays
                // paused, and OnError ends the subject for all observers.
                if (Log.IsWarnEnabled) Log.Warn($"Failed to process tick for timer <{this}>", e);
                subject.OnError(e);
            }
            finally
            {
                if (Log.IsDebugEnabled) Log.Debug($"Tick processed for {this} in {ticksElapsed.TotalMilliseconds}ms");
            }
        }

        [UsedImplicitly]
        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Synchronize on the shared gate serialises observer calls with the pause, resume and
            // dispose sections.
            return subject.Synchronize(gate).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(toStringValue.Value);
        }
    }
}
