/*
 * Publishes an increasing tick index to observers from a one-shot threading timer that reschedules
 * itself after each tick. Each callback suspends the timer under a lock, delivers the index, and
 * measures how long the observers took. It then arms the next single firing, after either the full
 * period or the period minus that time. Disposal through Anchors nulls the timer under the same
 * lock, and the handler checks for that before and after delivery. Subscriptions synchronize on
 * that lock too, so deliveries, disposal and rescheduling never interleave.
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

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan timerPeriod;
    private readonly bool adaptTimerPeriod;
    /// <summary>
    /// Written only inside the handler. Because the timer is suspended before each delivery,
    /// callbacks never overlap and the increment needs no lock.
    /// </summary>
    private long internalIndex = 0;

    private readonly ISubject<long> whenStepPerformed = new Subject<long>();
    private readonly object lockObject = new();
    private Timer timer;
    private readonly Lazy<string> ToStringProvider;
    private readonly string schedulerName;

    public TimerObservable([CanBeNull] string schedulerName, TimeSpan timerDueTime, TimeSpan timerPeriod, bool adaptTimerPeriod)
    {
        this.schedulerName = schedulerName;
        this.timerPeriod = timerPeriod;
        this.adaptTimerPeriod = adaptTimerPeriod;
        ToStringProvider = new Lazy<string>(() =>
        {
            // A null or empty name is kept as it is and interpolates to nothing; a real name gets
            // a leading space.
            var timerName = string.IsNullOrEmpty(schedulerName) ? schedulerName : " " + schedulerName;

            var timerPeriodText = timerDueTime == TimeSpan.Zero
                ? $" using Timer [interval: {timerPeriod.TotalMilliseconds} ms]"
                : $" using Timer [due time {timerDueTime.TotalMilliseconds} ms, period: {timerPeriod.TotalMilliseconds} ms]";

            return $"Timer{timerName}{timerPeriodText}";
        });
        if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Starting...");
        // A period of -1 ms equals Timeout.Infinite, which makes the first firing one-shot; every
        // later firing is armed by HandleTimer.
        timer = new Timer(HandleTimer, null, timerDueTime, TimeSpan.FromMilliseconds(-1));
        // Setting the timer to null while holding the lock is what the handler's two null checks
        // detect, so a disposed timer is never rescheduled.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Disposing timer scheduler");
            lock (lockObject)
            {
                if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Disposing timer {timer}");
                if (timer == null)
                {
                    return;
                }
                timer.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => schedulerName;

    private void HandleTimer(object state)
    {
        var consumingDuration = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Raising OnNext notification...");
            lock (lockObject)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Timer is disposed, cannot reschedule notification");
                    return;
                }
                if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Suspending timer...");
                // Suspends the timer before delivering, so slow observers cannot cause a second
                // callback to run at the same time.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            
            var timerTicksStartedAt = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Raised OnNext...");
            whenStepPerformed.OnNext(internalIndex++);
            if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Finished OnNext...");
            
            // Stopwatch ticks are divided by Frequency to get seconds. The float cast keeps
            // fractions of a second.
            consumingDuration = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - timerTicksStartedAt) / (float)Stopwatch.Frequency);
 
            lock (lockObject)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Timer is disposed, cannot schedule next notification");
                    return;
                }
                // With a period of 1000 ms, a 300 ms delivery gives a next due time of 700 ms when
                // adapting. A 1500 ms delivery clamps to 0, so the timer fires again at once.
                var nextDueTime =
                    TimeSpan.FromMilliseconds(
                        adaptTimerPeriod
                            ? Math.Max(0, timerPeriod.TotalMilliseconds - consumingDuration.TotalMilliseconds)
                            : timerPeriod.TotalMilliseconds);

                if (Log.IsDebugEnabled)
                    Log.Debug($"[Timer {this}] Resuming timer with next due time: {nextDueTime}");
                // A zero period makes the timer fire once, which keeps the one-shot-and-rearm
                // cycle going.
                timer.Change(nextDueTime, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled) Log.Warn($"[Timer {this}] Error occured while handling timer", ex);
            // An exception skips the rescheduling step, so the timer stays suspended and the
            // subject ends with an error.
            whenStepPerformed.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Elapsed duration: {consumingDuration.TotalMilliseconds:F}msec");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize takes lockObject around each delivery, so disposal waits for a notification
        // that is already in progress.
        return whenStepPerformed
            .Synchronize(lockObject)
            .Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        // The Lazy builds the description text once and reuses it on every later ToString call.
        builder.Append(ToStringProvider.Value);
    }
}
