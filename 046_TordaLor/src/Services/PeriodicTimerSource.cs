/*
 * Produces increasing tick numbers from a one-shot System.Threading.Timer that re-arms itself
 * after each tick, so ticks never overlap. The constructor schedules the first callback after
 * startPeriod. Each callback disarms the timer, pushes the counter to subscribers, measures how
 * long they took, and reschedules after period, optionally minus that time. The callback, disposal
 * and subscriber delivery all lock syncRoot. A null loop marks the timer as disposed, so a late
 * callback exits without touching it.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class PeriodicTimerSource : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(PeriodicTimerSource).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool reducePeriodOnSubtraction;
    /// <summary>
    /// Fans each tick out to the current subscribers; after OnError the subject is terminated and
    /// delivers nothing more.
    /// </summary>
    private readonly ISubject<long> tickSubject = new Subject<long>();
    private readonly object syncRoot = new();
    private readonly Lazy<string> toStringValue;

    /// <summary>
    /// Starts at 0 and is only incremented inside the callback, which never runs concurrently with
    /// itself because the timer is re-armed only after the previous tick finishes.
    /// </summary>
    private long tickCount;
    private Timer loop;

    public PeriodicTimerSource(
        string timerName,
        TimeSpan startPeriod,
        TimeSpan period,
        bool reducePeriodOnSubtraction)
    {
        TimerName = timerName;

        toStringValue = new Lazy<string>(() =>
        {
            // With name "pump", a zero startPeriod and a 100ms period, the text is "Timer pump
            // (100ms)"; with a 50ms startPeriod it is "Timer pump (50ms, 100ms)".
            var name = string.IsNullOrEmpty(timerName)
                ? timerName
                : " " + timerName;
            return startPeriod == TimeSpan.Zero
                ? $"Timer{name} ({period.TotalMilliseconds:F0}ms)"
                : $"Timer{name} ({startPeriod.TotalMilliseconds:F0}ms, {period.TotalMilliseconds:F0}ms)";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Starting infinity cyclic timer {this}");
        }

        this.period = period;
        this.reducePeriodOnSubtraction = reducePeriodOnSubtraction;

        // A period of -1 ms makes the timer fire once, after startPeriod; every later tick is
        // scheduled by the callback itself.
        loop = new Timer(
            ExecutePosixTimerImpl,
            null,
            startPeriod,
            TimeSpan.FromMilliseconds(-1));

        // Runs when the source's Anchors are disposed; it takes the lock and nulls loop, so a
        // callback that runs afterwards finds no timer and stops.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Disposing cyclic timer");
            }

            lock (syncRoot)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disposing timer {loop}");
                }

                loop?.Dispose();
                loop = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName { get; }

    private void ExecutePosixTimerImpl(object state)
    {
        var executionTime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Execution requested");
            }

            lock (syncRoot)
            {
                if (loop == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Execution requested, but the timer is already disposed - there's nothing to do");
                    }
                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disabling for the duration of the action");
                }

                loop.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var startTime = Stopwatch.GetTimestamp();

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Pushing next tick");
            }

            // Subscribers run synchronously on the timer thread, and Synchronize holds syncRoot
            // while they run, so disposal waits for them.
            tickSubject.OnNext(tickCount++);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Tick processed");
            }

            executionTime = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startTime) / (float)Stopwatch.Frequency);

            // Dispose may have run while subscribers handled the tick, so loop is checked again
            // before rescheduling.
            lock (syncRoot)
            {
                if (loop == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer has been disposed, no state updates will be possible");
                    }

                    return;
                }

                // With a 100ms period and 30ms of subscriber work, the next tick comes in 70ms
                // when reducing, otherwise in 100ms. With 150ms of work, the reduced delay is
                // clamped to 0 and the next tick fires at once.
                var nextTimeoutPeriod = TimeSpan.FromMilliseconds(reducePeriodOnSubtraction
                    ? Math.Max(0, period.TotalMilliseconds - executionTime.TotalMilliseconds)
                    : period.TotalMilliseconds);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Scheduling next tick in {nextTimeoutPeriod}");
                }

                // A zero period turns off periodic signalling, so the timer stays one-shot and
                // fires once after the computed delay.
                loop.Change(nextTimeoutPeriod, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Failed to process tick", ex);
            }
            
            // The timer is not rescheduled on this path, so after a failure no further ticks are
            // produced.
            tickSubject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] execution time: {executionTime.TotalMilliseconds:F3}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return tickSubject.Synchronize(syncRoot).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder sb)
    {
        base.FormatToString(sb);

        sb.Append(toStringValue.Value);
    }
}
