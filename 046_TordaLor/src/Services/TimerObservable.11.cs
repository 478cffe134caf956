/*
 * Turns a one-shot System.Threading.Timer into an observable that pushes an increasing count to
 * subscribers. The constructor arms the timer only for the initial delay. Each callback pauses the
 * timer, publishes the next count and rearms it once, so ticks do not overlap and each interval
 * starts after the handler ends. One lock object guards the timer field, serializes subscriber
 * delivery and lets disposal clear the timer so later callbacks stop.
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

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
        
    /// <summary>
    /// This is the gap after one tick's handling ends before the next tick, not a fixed period.
    /// </summary>
    private readonly TimeSpan dueTime;
    /// <summary>
    /// When true, the handler's elapsed time is subtracted from dueTime before rearming.
    /// </summary>
    private readonly bool handlingTimeAdjustment;
    private readonly ISubject<long> queueSubject = new Subject<long>();
    private readonly object timerGuard = new();
    private readonly Lazy<string> toStringCache;

    /// <summary>
    /// Only the callback increments this, and callbacks run one at a time because the timer is
    /// paused during handling.
    /// </summary>
    private long executionsCount;
    private Timer timer;

    public TimerObservable(string timerName, TimeSpan initialDelay, TimeSpan dueTime, bool handlingTimeAdjustment)
    {
        TimerName = timerName;
        this.dueTime = dueTime;
        this.handlingTimeAdjustment = handlingTimeAdjustment;
        toStringCache = new Lazy<string>(() =>
        {
            // A null or empty name is kept as is, so the text then starts with ", UPDATE_SPEED=".
            var name = string.IsNullOrEmpty(timerName) ? timerName : $"TIMERNAME={timerName}";
            return initialDelay == TimeSpan.Zero
                ? $"{name}, UPDATE_SPEED={dueTime.TotalMilliseconds}ms"
                : $"{name}, UPDATE_SPEED={dueTime.TotalMilliseconds}ms, INITIAL_DELAY={initialDelay.TotalMilliseconds}ms";
        });
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Creating new instance - {this}");
        }
        // Disposal of Anchors runs this, disposing the timer and nulling the field under the lock;
        // that null is what the callback's checks detect.
        Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Disposing instance {this}");
                }
                lock (timerGuard)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Disposing instance {this}, timer: {timer}");
                    }
                    if (timer != null)
                    {
                        timer.Dispose();
                        timer = null;
                    }
                }
            }).AddTo(Anchors);

        lock (timerGuard)
        {
            // A period of -1 ms disables periodic signalling, so the timer fires once after
            // initialDelay and the callback rearms it.
            timer = new Timer(TimerHandlerCallback, null, initialDelay, TimeSpan.FromMilliseconds(-1));
        }
    }

    public string TimerName { get; }

    private void TimerHandlerCallback(object state)
    {
        var startDatetime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Timer fired for {this}");
            }
            lock (timerGuard)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Timer is null, ignoring event for {this}");
                    }
                    return;
                }
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Pausing timer execution while handling events for {this}");
                }
                // Pausing before publishing stops a slow subscriber from causing a second,
                // overlapping callback.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var startTs = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Processing events for {this}");
            }
            // Subscribe's Synchronize takes timerGuard for each delivery, so disposal waits for an
            // in-progress delivery. The first value published is 0.
            queueSubject.OnNext(executionsCount++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Finished processing events for {this}");
            }
            // Converts Stopwatch ticks to elapsed seconds, and the float division keeps the
            // fractional part.
            startDatetime = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startTs) / (float) Stopwatch.Frequency);

            lock (timerGuard)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Timer is null, ignoring event for {this}");
                    }
                    return;
                }
                // With dueTime 1000 ms and a 300 ms handler, adjustment gives 700 ms. A 1200 ms
                // handler clamps to 0 and fires again at once. Without adjustment the delay stays
                // 1000 ms.
                var nextUpdateDelay = TimeSpan.FromMilliseconds(handlingTimeAdjustment ? Math.Max(0, dueTime.TotalMilliseconds - startDatetime.TotalMilliseconds) : dueTime.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Scheduling timer for {this} - nextUpdateDelay: {nextUpdateDelay}");
                }
                // A zero period also means a single firing, so each callback must rearm the timer.
                timer.Change(nextUpdateDelay, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"Exception in TimerHandler for {this}", ex);
            }
            // A throw during publishing skips the rearm, so the timer stays paused and the stream
            // ends with OnError.
            queueSubject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"timer event for {this} processed in {startDatetime.TotalMilliseconds:F1}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each subscriber's notifications run under timerGuard, the same lock the callback and
        // disposal use.
        return queueSubject.Synchronize(timerGuard).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(toStringCache.Value);
    }
}
