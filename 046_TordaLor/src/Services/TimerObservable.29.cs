/*
 * Publishes an increasing tick count from a one-shot System.Threading.Timer that re-arms itself
 * after each tick, so a slow subscriber never has ticks overlapping. Each callback pauses the
 * timer under the gate lock, pushes the tick, then sets the next due time. Disposal through
 * Anchors nulls the timer under the same lock, and both checks in the callback see that and stop.
 * Subscriptions are synchronized on gate too, so notifications and timer state changes are
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Timer = System.Threading.Timer;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    public TimerObservable(string timerName, TimeSpan initialTimeout, TimeSpan repeatTimeout, bool immediate)
    {
        this.timerName = timerName;
        period = repeatTimeout;
        this.immediate = immediate;
        // Built lazily and cached; an empty or null name stays as is, otherwise it gets a '#'
        // prefix, e.g. name "poll" with a zero initial timeout and a 1000ms repeat gives "[#poll
        // 1000ms]".
        description = new(() =>
        {
            var str = string.IsNullOrEmpty(timerName) ? timerName : $"#{timerName}";
            return initialTimeout == TimeSpan.Zero
                ? $"[{str} {repeatTimeout.TotalMilliseconds:F0}ms]"
                : $"[{str} {initialTimeout.TotalMilliseconds:F0}ms, {repeatTimeout.TotalMilliseconds:F0}ms]";
        });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] created");
        }

        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] disposing, acquiring lock");
            }

            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] disposing timer {timer}");
                }

                timer?.Dispose();
                timer = null;
            }
        }).AddTo((ICollection<IDisposable>)Anchors);
        // Created last, after the disposal hook, because the callback may run as soon as the timer
        // exists; the infinite period makes it fire once, and HandleTimerCallback re-arms it.
        timer = new Timer(HandleTimerCallback, null, initialTimeout, TimeSpan.FromMilliseconds(-1.0));
    }

    public string TimerName => timerName;

    private void HandleTimerCallback(object state)
    {
        TimeSpan timeSpan = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] started onNext");
            }

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] timer already stopped");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] pausing timer for a while");
                }

                // Stopped while subscribers run, so no second callback starts in the middle of a
                // tick.
                timer.Change(-1, -1);
            }

            long timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] publishing tick");
            }

            // The first tick is 0; the handler time measured around this call drives the next
            // delay.
            ticks.OnNext(tickIndex++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] tick published");
            }

            timeSpan = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - timestamp) / (float)Stopwatch.Frequency);
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] timer already stopped");
                    }

                    return;
                }

                // With immediate, handler time is subtracted so ticks keep the period from start
                // to start: a 1000ms period with a 300ms handler gives 700ms, and a 1200ms handler
                // gives 0. Otherwise the full period follows the end of the handler.
                TimeSpan timeSpan1 = TimeSpan.FromMilliseconds(immediate ? Math.Max(0.0, period.TotalMilliseconds - timeSpan.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] scheduling next timeout at {timeSpan1}");
                }
                // A zero period keeps the timer one-shot, so each tick depends on this re-arm.
                timer.Change(timeSpan1, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] exception", ex);
            }

            // Any failure, including one thrown by a subscriber, ends the tick stream with an
            // error, and the timer is not re-armed.
            ticks.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] finished onNext in {timeSpan.TotalMilliseconds:F0}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return ticks.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder sb)
    {
        base.FormatToString(sb);
        sb.Append(description.Value);
    }

    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
    private readonly TimeSpan period;
    private readonly bool immediate;
    private readonly ISubject<long> ticks = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> description;
    private long tickIndex;
    private Timer timer;
    private readonly string timerName;
}
