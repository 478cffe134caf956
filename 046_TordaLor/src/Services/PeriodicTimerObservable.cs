/*
 * Turns a System.Threading.Timer into an observable of tick indexes 0, 1, 2 and so on. The timer
 * only ever fires once per arming: each callback disarms it under the gate, pushes the next index
 * to subscribers, then re-arms it for one more shot, so ticks never overlap even when subscribers
 * are slow. With compensation on, the next delay is cut by the time subscribers took. Disposal
 * nulls the timer under the same gate, and the callback checks for that both before and after
 * notifying. Subscribers are also synchronized on the gate, so disposal waits for a delivery in
 * progress to finish.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace TordaLor.Services;

internal sealed class PeriodicTimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(PeriodicTimerObservable).PrepareLogger();
    private readonly TimeSpan tickPeriod;
    private readonly bool compensateElapsed;
    private readonly ISubject<long> ticks = new Subject<long>();
    private readonly object gate = new object();
    private readonly Lazy<string> description;
    private long tickIndex;
    private Timer timer;
    private readonly string timerName;

    public PeriodicTimerObservable(string name, TimeSpan dueTime, TimeSpan period, bool adjustForElapsed)
    {
        timerName = name;
        // Built on first use by ToString; an empty or null name is used as is, any other name gets
        // a prefix, and when dueTime is zero the due time is left out of the text.
        description = new Lazy<string>(() =>
        {
            var displayName = string.IsNullOrEmpty(name) ? name : string.Concat(StringLookup.Lookup(30081), name);
            if (dueTime == TimeSpan.Zero)
            {
                return $"{StringLookup.Lookup(30521)}{displayName}{StringLookup.Lookup(29902)}{period.TotalMilliseconds.ToString(StringLookup.Lookup(18771))}{StringLookup.Lookup(30161)}";
            }
            return $"{StringLookup.Lookup(30521)}{displayName}{StringLookup.Lookup(29902)}{dueTime.TotalMilliseconds.ToString(StringLookup.Lookup(18771))}{StringLookup.Lookup(18768)}{period.TotalMilliseconds.ToString(StringLookup.Lookup(18771))}{StringLookup.Lookup(30161)}";
        });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{StringLookup.Lookup(32320)}{this}{StringLookup.Lookup(32421)}");
        }
        tickPeriod = period;
        compensateElapsed = adjustForElapsed;
        // A period of -1 ms (Timeout.Infinite) makes this a single shot at dueTime; OnTimerTick
        // does every later re-arming.
        timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        // The disposal action is registered with Anchors; setting timer to null under the gate is
        // the signal OnTimerTick checks to stop re-arming.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringLookup.Lookup(18516)}{this}{StringLookup.Lookup(18669)}");
            }
            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringLookup.Lookup(18516)}{this}{StringLookup.Lookup(19884)}{timer}");
                }
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void OnTimerTick(object state)
    {
        // Starts at zero so the finally block has a value to log when the callback returns early.
        var elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringLookup.Lookup(29062)}{this}{StringLookup.Lookup(29064)}");
            }
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{StringLookup.Lookup(29062)}{this}{StringLookup.Lookup(29149)}");
                    }
                    return;
                }
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringLookup.Lookup(29062)}{this}{StringLookup.Lookup(28696)}");
                }
                // Disarms the timer while subscribers run, so no second callback can start during
                // a slow OnNext.
                timer.Change(-1, -1);
            }
            var startTimestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringLookup.Lookup(29062)}{this}{StringLookup.Lookup(28798)}");
            }
            // Post-increment, so the first tick is 0; no lock is needed because the disarmed timer
            // keeps callbacks from overlapping.
            ticks.OnNext(tickIndex++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringLookup.Lookup(29062)}{this}{StringLookup.Lookup(28755)}");
            }
            // Converts Stopwatch ticks to seconds; for example, 3,000,000 ticks at a frequency of
            // 10,000,000 gives 0.3 s.
            elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startTimestamp) / (float)Stopwatch.Frequency);
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{StringLookup.Lookup(29062)}{this}{StringLookup.Lookup(28924)}");
                    }
                    return;
                }
                // With compensation, a 1000 ms period and 300 ms spent in subscribers gives a 700
                // ms delay; if subscribers took 1500 ms, the delay is clamped to 0 and the next
                // tick fires at once.
                var dueTime = TimeSpan.FromMilliseconds(compensateElapsed ? Math.Max(0.0, tickPeriod.TotalMilliseconds - elapsed.TotalMilliseconds) : tickPeriod.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringLookup.Lookup(29062)}{this}{StringLookup.Lookup(29499)}{dueTime}");
                }
                // A zero period keeps the timer one-shot again, so only the next callback re-arms
                // it.
                timer.Change(dueTime, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{StringLookup.Lookup(29062)}{this}{StringLookup.Lookup(29470)}", ex);
            }
            // The timer is not re-armed after a failure, and the error ends the subject for all
            // subscribers.
            ticks.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringLookup.Lookup(29062)}{this}{StringLookup.Lookup(29527)}{elapsed.TotalMilliseconds.ToString(StringLookup.Lookup(29590))}{StringLookup.Lookup(29685)}");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize(gate) holds the gate during each delivery to the observer, which serializes
        // delivery with disposal and re-arming.
        return ticks.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(description.Value);
    }
}
