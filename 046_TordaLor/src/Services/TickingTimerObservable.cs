/*
 * Turns a one-shot System.Threading.Timer into an observable of increasing tick indexes, and
 * rearms the timer only after subscribers have handled each tick, so ticks never overlap. Each
 * callback stops the timer and pushes the index through a subject. It then measures how long the
 * subscribers took and schedules the next run after the period, optionally shortened by that time.
 * The gate lock is shared by the callback, disposal and synchronized subscriptions, and a null
 * timer tells a running callback that disposal has happened.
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

internal sealed class TickingTimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickingTimerObservable).PrepareLogger();
    private readonly TimeSpan period;
    private readonly bool adjustForExecutionTime;
    private readonly ISubject<long> ticks;
    private readonly object gate;
    /// <summary>
    /// Built once, on first use by FormatToString; a zero dueTime selects the shorter text, which
    /// omits the due time.
    /// </summary>
    private readonly Lazy<string> description;
    private long tickIndex;
    private Timer timer;
    private readonly string timerName;
    public string TimerName => timerName;

    public TickingTimerObservable(string name, TimeSpan dueTime, TimeSpan timerPeriod, bool adjustForTickDuration)
    {
        period = timerPeriod;
        adjustForExecutionTime = adjustForTickDuration;
        ticks = new Subject<long>();
        gate = new object();
        timerName = name;
        description = new Lazy<string>(() =>
        {
            var prefixedName = string.IsNullOrEmpty(name) ? name : StringLookup.Lookup(34862) + name;
            return dueTime == TimeSpan.Zero
                ? $"{StringLookup.Lookup(34878)}{prefixedName}{StringLookup.Lookup(35301)}{timerPeriod.TotalMilliseconds.ToString(StringLookup.Lookup(35291))}{StringLookup.Lookup(34860)}"
                : $"{StringLookup.Lookup(34878)}{prefixedName}{StringLookup.Lookup(35301)}{dueTime.TotalMilliseconds.ToString(StringLookup.Lookup(35291))}{StringLookup.Lookup(36806)}{timerPeriod.TotalMilliseconds.ToString(StringLookup.Lookup(35291))}{StringLookup.Lookup(34860)}";
        });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{StringLookup.Lookup(34606)}{this}{StringLookup.Lookup(46813)}");
        }

        // Tying DisposeTimer to Anchors means disposing this object also disposes and clears the
        // timer.
        Disposable.Create(DisposeTimer).AddTo(Anchors);
        lock (gate)
        {
            // A period of -1 ms turns off periodic signalling, so the timer fires once at dueTime
            // and OnTimerTick schedules every later tick.
            timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize on the shared gate makes observer calls take the same lock as the timer
        // sections in the callback and in disposal.
        return ticks.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(description.Value);
    }

    private void OnTimerTick(object state)
    {
        // Stays zero when the tick exits early or throws before timing ends, so the final debug
        // line then reports 0.
        TimeSpan timeSpan = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringLookup.Lookup(47333)}{this}{StringLookup.Lookup(47339)}");
            }

            lock (gate)
            {
                // A null timer means DisposeTimer has already run, so this tick is dropped without
                // emitting.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{StringLookup.Lookup(47333)}{this}{StringLookup.Lookup(47233)}");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringLookup.Lookup(47333)}{this}{StringLookup.Lookup(47281)}");
                }

                timer.Change(-1, -1);
            }

            long timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringLookup.Lookup(47333)}{this}{StringLookup.Lookup(47195)}");
            }

            // The first tick emits 0. tickIndex changes outside the lock, which is only sound
            // because the next callback is scheduled after this point.
            ticks.OnNext(tickIndex++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringLookup.Lookup(47333)}{this}{StringLookup.Lookup(47111)}");
            }

            // Elapsed seconds are the Stopwatch tick delta divided by Stopwatch.Frequency,
            // computed in float precision.
            timeSpan = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timestamp) / Stopwatch.Frequency);
            lock (gate)
            {
                // If disposal happened while subscribers ran, there is no timer to rearm.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{StringLookup.Lookup(47333)}{this}{StringLookup.Lookup(47124)}");
                    }

                    return;
                }

                // Example: with a 1000 ms period and a 300 ms tick, the delay is 700 ms when
                // adjusting and 1000 ms when not; a 1200 ms tick clamps to 0, so the next tick
                // fires at once.
                TimeSpan timeSpan2 = TimeSpan.FromMilliseconds((!adjustForExecutionTime) ? period.TotalMilliseconds : Math.Max(0.0, period.TotalMilliseconds - timeSpan.TotalMilliseconds));
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringLookup.Lookup(47333)}{this}{StringLookup.Lookup(47557)}{timeSpan2}");
                }

                // A zero period keeps the timer one-shot, so every later tick passes through the
                // same stop, emit and rearm cycle.
                timer.Change(timeSpan2, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{StringLookup.Lookup(47333)}{this}{StringLookup.Lookup(47597)}", ex);
            }

            ticks.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringLookup.Lookup(47333)}{this}{StringLookup.Lookup(47471)}{timeSpan.TotalMilliseconds.ToString(StringLookup.Lookup(48074))}{StringLookup.Lookup(48079)}");
            }
        }
    }

    private void DisposeTimer()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{StringLookup.Lookup(36660)}{this}{StringLookup.Lookup(45253)}");
        }

        lock (gate)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringLookup.Lookup(36660)}{this}{StringLookup.Lookup(45280)}{timer}");
            }

            // Clearing the field under the gate is what the callback's two null checks detect.
            timer?.Dispose();
            timer = null;
        }
    }
}
