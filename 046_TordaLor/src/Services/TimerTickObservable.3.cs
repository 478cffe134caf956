/*
 * Emits an increasing counter, 0, 1, 2 and so on, on a one-shot timer that is re-armed only after
 * subscribers have handled each value, so laps never overlap. The wait before the next lap is the
 * full interval or, with excludeCalculationTime, the interval minus the time subscribers took. The
 * timer field is guarded by syncRoot, which also serializes delivery to subscribers. Disposal
 * through Anchors stops the timer. A subscriber that throws ends the stream with OnError.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerTickObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerTickObservable).PrepareLogger();
    private readonly TimeSpan interval;
    private readonly bool excludeCalculationTime;
    private readonly ISubject<long> ticker = new Subject<long>();
    private readonly object syncRoot = new();
    private readonly Lazy<string?> toStringCache;
    /// <summary>
    /// Incremented only in the callback, which never runs concurrently with itself.
    /// </summary>
    private long counter;
    private Timer? timer;
    private readonly string timerName;

    public TimerTickObservable(string timerName, TimeSpan initialInterval, TimeSpan interval, bool excludeCalculationTime)
    {
        this.timerName = timerName;

        toStringCache = new Lazy<string?>(() =>
        {
            // With name "poll", a 100 ms interval and no initial delay, the text is "[Timer:poll
            // Interval: 100ms]".
            var nameWithSpace = string.IsNullOrEmpty(timerName) ? timerName : $"Timer:{timerName}";
            if (initialInterval == TimeSpan.Zero)
            {
                return $"[{nameWithSpace} Interval: {interval.TotalMilliseconds:F0}ms]";
            }
            return $"[{nameWithSpace} InitialDelay: {initialInterval.TotalMilliseconds:F0}ms, Interval: {interval.TotalMilliseconds:F0}ms]";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Starting timer {this}");
        }

        // Setting timer to null under the lock is how a running callback learns to stop and not
        // re-arm.
        Anchors.Add(Disposable.Create(() =>
        {
            if(Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Disposing timer");
            lock (syncRoot)
            {
                if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Disposing {timer}");
                if (timer is null)
                {
                    return;
                }

                timer.Dispose();
                timer = null;
            }
        }));

        this.interval = interval;
        this.excludeCalculationTime = excludeCalculationTime;
 
        // A period of -1 means the timer fires once, after initialInterval; each later lap is
        // scheduled from TimerCallback.
        timer = new Timer(TimerCallback, null, initialInterval, TimeSpan.FromMilliseconds(-1));
    }

    public string? TimerName => timerName;

    private void TimerCallback(object? state)
    {
        var sw = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Processing new lap");
            lock (syncRoot)
            {
                if (timer is null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Exiting new lap processing - timer was already disposed");
                    return;
                }
                
                if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Disabling callback timer before processing new lap");
                // Disarms the timer before notifying, so a slow subscriber cannot start another
                // callback.
                timer.Change(-1, -1);
            }

            var start = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Sending new lap signal to timer subscribers");
            ticker.OnNext(counter++);
            if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Successfully processed new lap");
            // Elapsed ticks divided by Frequency give seconds; 30,000 ticks at 10,000,000 per
            // second is 3 ms.
            sw = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - start) / Stopwatch.Frequency);

            lock (syncRoot)
            {
                // Checked again because disposal may have run while subscribers were being
                // notified.
                if (timer is null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Exiting new lap processing - timer was already disposed");
                    return;
                }
                // With a 100 ms interval, a 30 ms lap leaves 70 ms, and a 150 ms lap is clamped to
                // 0 so the next lap fires at once.
                var nextInterval = TimeSpan.FromMilliseconds(excludeCalculationTime ? Math.Max(0, interval.TotalMilliseconds - sw.TotalMilliseconds) : interval.TotalMilliseconds);
                if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Re-scheduling timer - next iteration will be in {nextInterval}");
                timer.Change(nextInterval, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled) Log.Warn($"[Timer {this}] Timer callback notification failed", ex);
            // The re-arm step was skipped, and OnError ends the subject, so no further laps
            // follow.
            ticker.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"[Timer {this}] Iterating again - elapsed {sw.TotalMilliseconds.ToString("N")}ms");
        }
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(toStringCache.Value);
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each subscriber is notified under syncRoot, the lock that rescheduling and disposal also
        // take.
        return ticker.Synchronize(syncRoot).Subscribe(observer);
    }
}
