/*
 * Turns a System.Threading.Timer into an observable of tick numbers starting at 0. It fires once
 * after the initial interval, then re-arms itself only after subscribers have handled the previous
 * tick. Each callback stops the timer, pushes the next count through a subject, measures how long
 * the handlers took and schedules the next one-shot due time. The timer reference and subscriber
 * delivery share the timerSync lock, so disposal, which nulls the timer under that lock, is
 * coordinated with the stop and re-arm steps. An exception in a callback is forwarded as OnError,
 * and the timer is then not re-armed.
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
    internal sealed class TimerTickObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(TimerTickObservable).PrepareLogger();
        private readonly TimeSpan period;
        /// <summary>
        /// When true, handler run time is subtracted from the period so ticks keep roughly to the
        /// period; when false, the full period is waited after handlers return.
        /// </summary>
        private readonly bool waitForHandler;
        private readonly ISubject<long> timerElapsedSubject = new Subject<long>();
        private readonly object timerSync = new();
        private readonly string timerName;
        private readonly Lazy<string> toStringValue;
        private long ticksCount;
        private Timer timer;

        public TimerTickObservable(string timerName, TimeSpan initialInterval, TimeSpan period, bool waitForHandler)
        {
            this.timerName = timerName;
            toStringValue = new Lazy<string>(() => $"Timer: {(string.IsNullOrEmpty(this.timerName) ? "[Anonymous]" : $"[{this.timerName}]")}, interval: {initialInterval}, period: {period}");
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Preparing timer...");
            }
            this.period = period;
            this.waitForHandler = waitForHandler;

            // An infinite period makes this a one-shot timer; timerPayload re-arms it after each
            // tick.
            timer = new Timer(timerPayload, null, initialInterval, TimeSpan.FromMilliseconds(-1));

            // Disposal takes timerSync and nulls the timer, which is the signal timerPayload
            // checks before stopping or re-arming it.
            Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disposal triggered for timer {timer}");
                }
                lock (timerSync)
                {
                    timer?.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
        }

        public string TimerName => timerName;

        private void timerPayload(object state)
        {
            var timeToSleep = TimeSpan.Zero;
            try
            {

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Calling timer...");
                }
                lock (timerSync)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[{this}] Timer is null, no sense invoking it..");
                        }
                        return;
                    }
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Stopping timer");
                    }
                    // Stopping first keeps another callback from being scheduled while subscribers
                    // run.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                var timeStarted = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Notifying timer handlers...");
                }
                // Subject delivery is synchronous, so this returns only after subscribers have
                // handled the tick.
                timerElapsedSubject.OnNext(ticksCount++);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Timer process finished");
                }
                // Converts Stopwatch ticks to seconds; for example, 3,000,000 ticks at a Frequency
                // of 10,000,000 give 0.3 s.
                timeToSleep = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - timeStarted) / Stopwatch.Frequency);
                
                
                lock (timerSync)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[{this}] Timer is null, skipping reset");
                        }
                        return;
                    }

                    // With a 1000 ms period and a 300 ms handler, waitForHandler gives a 700 ms
                    // due time; a 1500 ms handler gives Math.Max(0, -500) = 0, so the next tick
                    // fires at once.
                    var dueTime = TimeSpan.FromMilliseconds(waitForHandler
                        ? Math.Max(0, period.TotalMilliseconds - timeToSleep.TotalMilliseconds)
                        : period.TotalMilliseconds);
                   
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Starting timer, due time: {dueTime}");
                    }
                    // A zero period keeps the timer one-shot.
                    timer.Change(dueTime, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled)
                {
                    Log.Warn($"[{this}] Unhandled exception in Timer body", ex);
                }
                timerElapsedSubject.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Timer finalized, due time: {timeToSleep.TotalMilliseconds}");
                }
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Synchronize on timerSync makes each observer call hold the same lock that guards the
            // timer, so disposal waits for notifications already in progress.
            return ((IObservable<long>)timerElapsedSubject).Synchronize(timerSync).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(toStringValue.Value);
        }
    }
}
