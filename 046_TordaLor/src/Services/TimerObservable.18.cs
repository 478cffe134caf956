/*
 * Publishes a rising tick count to subscribers from a timer that fires only once and is re-armed
 * after each tick is handled, so ticks never overlap. With skew correction, the time the observers
 * took is taken off the next delay. A null timer field marks disposal. Both disposal and the tick
 * handler check it under syncRoot, and observers are also called under that lock.
 */
using JetBrains.Annotations;
using log4net.DateFormatter;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using DateTime = System.DateTime;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool skewCorrection;
    /// <summary>
    /// Every subscriber shares this subject, so one tick reaches them all.
    /// </summary>
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object syncRoot = new();
    private readonly Lazy<string> humanReadableName; 
    /// <summary>
    /// The first tick sent is 0, and it rises by one per delivery.
    /// </summary>
    private long tick;
    /// <summary>
    /// Null once disposed. Access is guarded by syncRoot.
    /// </summary>
    private Timer timer;
    private readonly string timerName;

    public TimerObservable(string timerName, TimeSpan dueTime, TimeSpan period, bool skewCorrection)
    {
        this.timerName = timerName;
        humanReadableName = new Lazy<string>(() =>
        {
            // A non-empty name gets a leading space, so a missing name leaves no double space.
            var formattedName = string.IsNullOrEmpty(timerName) ? timerName : $" {timerName}";
            return dueTime == TimeSpan.Zero
                ? $"{nameof(TimerObservable)}{formattedName} period: {period.TotalMilliseconds:F0}ms"
                : $"{nameof(TimerObservable)}{formattedName} due: {dueTime.TotalMilliseconds:F0}ms period: {period.TotalMilliseconds:F0}ms";
        });
        if (Log.IsDebugEnabled) Log.Debug($"[{this}] Creating timer");

        this.period = period;
        this.skewCorrection = skewCorrection;

        // An infinite period makes the timer fire once, and HandleTimerTick re-arms it.
        timer = new Timer(HandleTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1));
        // The timer is nulled under the lock, so a tick already in flight sees null and stops
        // instead of re-arming.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing timer");
            lock (syncRoot)
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing timer {timer}");
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void HandleTimerTick([CanBeNull] object state)
    {
        var callStopwatch = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer fired");
            lock (syncRoot)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer was disposed, ignoring fired event");
                    return;
                }

                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disable timer before invoking subscribers");
                // Turns the timer off while observers run, so slow observers cannot cause
                // overlapping callbacks.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var startedAt = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Observer invocation started");
            // Observers subscribe through Synchronize(syncRoot), so this delivery takes that lock
            // and runs one at a time, never during disposal.
            subject.OnNext(tick++);
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Observer invocation completed");
            // Raw stopwatch ticks divided by Frequency give seconds.
            callStopwatch = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - startedAt) / Stopwatch.Frequency);

            lock (syncRoot)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer was disposed, ignoring fired event");
                    return;
                }

                // With a 1000 ms period and an observer that takes 300 ms, the next tick is due in
                // 700 ms. If it takes 1200 ms, the delay is clamped to 0.
                var nextTickDue = TimeSpan.FromMilliseconds(skewCorrection ? Math.Max(0, period.TotalMilliseconds - callStopwatch.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Enabling timer for next invocation, next tick due {nextTickDue}");

                // A zero period again makes this a single firing, which the next tick re-arms.
                timer.Change(nextTickDue, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled) Log.Warn($"[{this}] Error in OnTimerFired", ex);
            // The exception ends the subject for all subscribers. Since the timer was turned off
            // before invoking them, no further ticks fire.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Observer invocation completed, elapsed: {callStopwatch.TotalMilliseconds:F1}ms");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return subject
            .Synchronize(syncRoot)
            .Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(humanReadableName.Value);
    }
}
