/*
 * Provides a polling tick stream built on a one-shot System.Threading.Timer that is re-armed only
 * after each tick's subscribers return, so ticks never overlap. Each tick puts the timer on hold,
 * sends the next iteration number, measures how long delivery took and reschedules. Disposal nulls
 * the timer under the same lock that guards the tick and subscriber delivery. TimerProc checks for
 * null at both of its lock points, so it stops without re-arming.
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
    internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
    {
        private readonly TimeSpan period;
        /// <summary>
        /// When true, the time spent delivering a tick is subtracted from the next delay.
        /// </summary>
        private readonly bool compencatePeriod;

        private static readonly IFluentLog Logger =
            typeof(TimerObservable).PrepareLogger();

        private readonly ISubject<long> timerIterations = new Subject<long>();
        private readonly object timerLock = new();
        private readonly Lazy<string> timerDescription;
        /// <summary>
        /// Starts at 0 and is incremented only inside TimerProc, which never runs twice at once
        /// because of the hold and re-arm.
        /// </summary>
        private long timerIteration;
        private Timer timer;

        public TimerObservable(string name, TimeSpan dueTime, TimeSpan period, bool compencatePeriod)
        {
            TimerName = name;
            // Built on first use. For example, name "poll" with a period of 500ms gives
            // "PollingTimer poll[500ms]" when dueTime is zero and "PollingTimer poll[100ms,
            // 500ms]" when dueTime is 100ms. A null or empty name drops the name and the space.
            timerDescription = new Lazy<string>(() =>
            {
                var timerName = string.IsNullOrEmpty(name)
                    ? name
                    : " " + name;

                return dueTime == TimeSpan.Zero
                    ? $"PollingTimer{timerName}[{period.TotalMilliseconds:F0}ms]"
                    : $"PollingTimer{timerName}[{dueTime.TotalMilliseconds:F0}ms, {period.TotalMilliseconds:F0}ms]";
            });

            if (Logger.IsDebugEnabled)
            {
                Logger.Debug($"{this} - creating");
            }
            this.period = period;
            this.compencatePeriod = compencatePeriod;

            Anchors.Add(Disposable.Create(() =>
            {
                if (Logger.IsDebugEnabled) {Logger.Debug($"{this} - disposing timer");}
                lock (timerLock)
                {
                    if (Logger.IsDebugEnabled) {Logger.Debug($"{this} - disposing timer {timer}");}
                    timer?.Dispose();
                    timer = null;
                }
            }));

            lock (timerLock)
            {
                // A period of -1ms makes the timer fire once after dueTime. The lock makes an
                // immediate first callback wait until the field is assigned, so the callback does
                // not see null and abort.
                timer = new Timer(TimerProc, null, dueTime, TimeSpan.FromMilliseconds(-1));
            }
        }
        
        public string TimerName { get; }
        
        private void TimerProc(object state)
        {
            var span = TimeSpan.Zero;
            try
            {
                if (Logger.IsDebugEnabled) {Logger.Debug($"{this} - Tick started");}
                lock (timerLock)
                {
                    if (timer is null)
                    {
                        if (Logger.IsDebugEnabled) {Logger.Debug($"{this} - Timer is disposed - aborting");}
                        //is disposed
                        return;
                    }

                    if (Logger.IsDebugEnabled) {Logger.Debug($"{this} - putting timer on hold");}
                    // Puts the timer on hold so it cannot fire again while subscribers run.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                
                var stamp = Stopwatch.GetTimestamp();
                if (Logger.IsDebugEnabled) {Logger.Debug($"{this} - sending event");}
                // This call is not under this method's lock, but Subscribe wraps observers in
                // Synchronize on timerLock, so delivery still holds it.
                timerIterations.OnNext(timerIteration++);

                if (Logger.IsDebugEnabled) {Logger.Debug($"{this} - treminating event sequence");}
                // Converts elapsed Stopwatch ticks to seconds using float precision.
                span = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - stamp) / (float)Stopwatch.Frequency);
                lock (timerLock)
                {
                    if (timer is null)
                    {
                        if (Logger.IsDebugEnabled) {Logger.Debug($"{this} - Timer is disposed - aborting");}
                        //is disposed
                        return;
                    }

                    // With a period of 1000ms and a delivery of 300ms, compensation gives 700ms. A
                    // delivery of 1200ms gives 0, which fires at once. Without compensation the
                    // delay is always 1000ms.
                    var nextInterval = TimeSpan.FromMilliseconds(compencatePeriod ? Math.Max(0, period.TotalMilliseconds - span.TotalMilliseconds) : period.TotalMilliseconds);
                    if (Logger.IsDebugEnabled) {Logger.Debug($"{this} - rescheduling timer to run after {nextInterval}");}
                    // A zero period keeps the timer one-shot, so the next tick again re-arms it.
                    timer.Change(nextInterval, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Logger.IsWarnEnabled) {Logger.Warn($"{this} - could not execute",ex);}
                // An exception thrown before rescheduling leaves the timer on hold, and OnError
                // ends the subject's sequence for subscribers.
                timerIterations.OnError(ex);
            }
            finally
            {
                if (Logger.IsDebugEnabled) {Logger.Debug($"{this} - Tick completed in {span.TotalMilliseconds:F0}ms");}
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Sharing timerLock means disposal waits for any delivery in progress.
            return timerIterations.Synchronize(timerLock).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(timerDescription.Value);
        }
    }
}
