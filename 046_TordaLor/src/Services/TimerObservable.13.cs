/*
 * Publishes an increasing tick count, starting at 0, to subscribers on a timer that re-arms itself
 * only after each tick has been delivered, so ticks never overlap. Each callback pauses the timer,
 * calls OnNext outside the lock, then re-arms a one-shot wait of the interval, minus the handler's
 * run time in precise mode. Disposal through Anchors nulls the timer under syncLock, and both
 * locked sections in the callback check for that null so a late tick stops.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using System.Threading;
using log4net;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan interval;
    private readonly bool isPrecise;
    private readonly ISubject<long> subject = new Subject<long>();

    private readonly object syncLock = new();

    private readonly Lazy<string> description;
    private long counter;
    private Timer timer;
    private readonly string timerName;

    public TimerObservable(string timerName, TimeSpan dueIn, TimeSpan interval, bool isPrecise)
    {
        this.timerName = timerName;
        description = new Lazy<string>(() =>
        {
            // A null or empty name is kept as is, so the description then starts with a comma.
            var name = string.IsNullOrEmpty(timerName) ? timerName : "Name: " + timerName;
            return dueIn == TimeSpan.Zero
                ? $"{name}, interval: {interval.TotalMilliseconds:F0}ms"
                : $"{name}, due in: {dueIn.TotalMilliseconds:F0}ms, interval: {interval.TotalMilliseconds:F0}ms";
        });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Spawning timer task");
        }

        this.interval = interval;
        this.isPrecise = isPrecise;

        // A period of -1 makes the timer one-shot; TimerCallback re-arms it after each tick.
        timer = new Timer(TimerCallback, null, dueIn, TimeSpan.FromMilliseconds(-1));
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Disposing timer task");
            }

            lock (syncLock)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disposing timer {timer}");
                }

                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void TimerCallback(object state)
    {
        var elapsedTime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Called timer event");
            }

            lock (syncLock)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Came timer callback while disposing, skipping");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Pausing timer");
                }

                // Stops further firings while subscribers run, so a slow OnNext cannot cause a
                // re-entrant tick.
                timer.Change(-1, -1);
            }

            var start = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Calling OnNext");
            }

            subject.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Resuming timer");
            }

            elapsedTime = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - start) / Stopwatch.Frequency);
            lock (syncLock)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Came timer callback while disposing, skipping");
                    }

                    return;
                }

                // Precise mode subtracts handler time: with a 1000 ms interval and 300 ms spent,
                // the next tick is 700 ms away; if 1200 ms were spent, Math.Max clamps the wait to
                // 0 and it fires at once.
                var nextRun = TimeSpan.FromMilliseconds(isPrecise ? Math.Max(0, interval.TotalMilliseconds - elapsedTime.TotalMilliseconds) : interval.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Can run in: {nextRun}");
                }

                // A zero period keeps the timer one-shot again.
                timer.Change(nextRun, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Action error", ex);
            }

            // When OnNext throws, the timer stays paused and is not re-armed, and the error is
            // passed to subscribers through the subject.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Execution duration: {elapsedTime.TotalMilliseconds:F2}us");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each subscription is wrapped to notify under syncLock, the same lock the callback and
        // disposal use.
        return subject.Synchronize(syncLock).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder result)
    {
        base.FormatToString(result);
        result.Append(description.Value);
    }
}
