/*
 * Publishes a running iteration counter as an observable, driven by a one-shot
 * System.Threading.Timer that re-arms itself after each tick. Each tick suspends the timer, pushes
 * the next number to subscribers, measures how long that took, and schedules the next tick,
 * optionally shortening the wait by the time spent. dueTimeAdjustLock is shared by the callback,
 * disposal and subscriber delivery, so suspending, re-arming and disposing never interleave.
 * Disposing the object through its Anchors nulls the timer, and later ticks see that and stop.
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

internal sealed class ObservableTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(ObservableTimer).PrepareLogger();
    private readonly TimeSpan activeInterval;
    private readonly bool calculateExecutionTimeIntoNextRun;
    private readonly ISubject<long> callback = new Subject<long>();
    private readonly object dueTimeAdjustLock = new();
    private readonly Lazy<string> formattedToString;
    private long nextIterationNumber;
    private Timer timer;
    private readonly string timerName;

    public ObservableTimer(string timerName, TimeSpan initialInterval, TimeSpan activeInterval, bool calculateExecutionTimeIntoNextRun)
    {
        // Built lazily because the constructor logs "this" before the remaining fields are
        // assigned.
        formattedToString = new Lazy<string>(() =>
        {
            var result = string.IsNullOrEmpty(timerName) ? timerName : nameof(ObservableTimer) + "_" + timerName;
            return initialInterval != TimeSpan.Zero ? $"Timer [{result}| Init: {initialInterval.TotalMilliseconds} ms, Active: {activeInterval.TotalMilliseconds} ms]" : $"Timer [{result}, Interval {activeInterval.TotalMilliseconds} ms]";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Creating timer {this}");
        }

        this.timerName = timerName;
        this.activeInterval = activeInterval;
        this.calculateExecutionTimeIntoNextRun = calculateExecutionTimeIntoNextRun;
        // Ties timer shutdown to the base object's disposal.
        Disposable.Create(DisposeTimer).AddTo(Anchors);

        // An infinite period makes the first tick one-shot; TimerCallback re-arms it.
        timer = new Timer(TimerCallback, null, initialInterval, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => timerName;

    private void TimerCallback(object threadSafeStateToken)
    {
        var estimatedExecutionTime = TimeSpan.Zero;

        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Iterating...");
            }

            lock (dueTimeAdjustLock)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer is already disposed, skipping iteration");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Suspending timer...");
                }

                // Suspended so a slow subscriber cannot overlap with another tick.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var startedAt = Stopwatch.GetTimestamp();

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Calling callback...");
            }

            // Counter starts at zero; only the callback thread increments it, and the timer stays
            // suspended until the callback re-arms it.
            callback.OnNext(nextIterationNumber++);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Callback completed");
            }

            estimatedExecutionTime = TimeSpan.FromSeconds(((float)(Stopwatch.GetTimestamp() - startedAt) / Stopwatch.Frequency));

            lock (dueTimeAdjustLock)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer is already disposed, skipping suspend-resume");
                    }

                    return;
                }

                // Example: with a 1000 ms active interval and a 300 ms callback, the next tick
                // waits 700 ms; a 1500 ms callback clamps the wait to 0 and fires at once.
                var currentExecutionInterval = TimeSpan.FromMilliseconds(calculateExecutionTimeIntoNextRun
                    ? Math.Max(0, activeInterval.TotalMilliseconds - estimatedExecutionTime.TotalMilliseconds)
                    : activeInterval.TotalMilliseconds);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Resuming timer with interval {currentExecutionInterval}");
                }

                // Period zero keeps the timer one-shot, so each run schedules exactly one more.
                timer.Change(currentExecutionInterval, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Unhandled exception in iteration callback", ex);
            }

            // Errors end the subject's sequence, and the timer is not re-armed after an exception.
            callback.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Iteration finished in {estimatedExecutionTime.TotalMilliseconds:F} ms...");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Deliveries take the same lock as timer changes, so DisposeTimer waits for an in-progress
        // notification to finish.
        return callback.Synchronize(dueTimeAdjustLock).Subscribe(observer);
    }

    private void DisposeTimer()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Disposing...");
        }

        lock (dueTimeAdjustLock)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Disposing timer: {timer}");
            }

            timer?.Dispose();
            // Nulling the field is what the callback's checks rely on to skip further work.
            timer = null;
        }
    }

    protected override void FormatToString(ToStringBuilder toStringBuilder)
    {
        base.FormatToString(toStringBuilder);

        toStringBuilder.Append(formattedToString.Value);
    }
}
