/*
 * Publishes an increasing tick count from a one-shot System.Threading.Timer that is re-armed only
 * after each tick has been pushed, so ticks never overlap. Each callback disarms the timer under
 * timerLifetimeSync, pushes the tick, then schedules the next one under the same lock. Subscribers
 * receive ticks synchronized on that lock too. The teardown registered in Anchors nulls the timer
 * under that lock, so a callback in flight stops instead of re-arming. With the busy flag set, the
 * time spent handling a tick is subtracted from the next delay.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class IntervalTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(IntervalTimer).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool subtractElapsedTickTime;
    private readonly ISubject<long> tick = new Subject<long>();
    private readonly object timerLifetimeSync = new();
    private readonly Lazy<string> formattedName;
    /// <summary>
    /// Next value to publish; only the single active callback touches it.
    /// </summary>
    private long tickIndex;
    private Timer timer;
    private readonly string timerName;

    public IntervalTimer(string timerName, TimeSpan startDelay, TimeSpan interval, bool isBusy)
    {
        this.timerName = timerName;
        formattedName = new Lazy<string>(() =>
        {
            // Null or empty names stay unbracketed; "Poll" with zero delay and a 500ms interval
            // formats as "[Poll] interval 500ms".
            var name = string.IsNullOrEmpty(timerName) ? timerName : $"[{timerName}]";
            return startDelay == TimeSpan.Zero
                ? $"{name} interval {interval.TotalMilliseconds:F0}ms"
                : $"{name} delay {startDelay.TotalMilliseconds:F0}ms, interval {interval.TotalMilliseconds:F0}ms";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{this} => initializing timer");
        }
        this.period = interval;
        this.subtractElapsedTickTime = isBusy;

        // Ties timer teardown to the Anchors collection.
        Disposable.Create(EnsureDisposalTimerResources).AddTo(Anchors);

        // A period of -1 ms disables periodic signalling, so the first tick fires once after
        // startDelay and DoTick re-arms from there.
        timer = new Timer(DoTick, null, startDelay, TimeSpan.FromMilliseconds(-1));
    }
    
    public string TimerName => timerName;

    private void DoTick(object state)
    {
        var elapsedTickTime = TimeSpan.Zero;

        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this}: entered");
            }
            lock (timerLifetimeSync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} => dispose is in progress, exiting without firing the timer");
                    }
                    return;
                }
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} => disabling the timer");
                }
                // Disarming before pushing keeps a slow subscriber from letting a second callback
                // start concurrently.
                timer.Change(-1, -1);
            }
                
            var tickStart = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} => pushing next tick");
            }
            // Post-increment, so the first tick published is 0.
            tick.OnNext(tickIndex++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} => tick pushed successfully");
            }
            // Converts Stopwatch ticks to seconds using the Stopwatch frequency.
            elapsedTickTime = TimeSpan.FromSeconds(unchecked((Stopwatch.GetTimestamp() - tickStart) / (float)Stopwatch.Frequency));
            
            lock (timerLifetimeSync)
            {
                // Teardown may have run while subscribers handled the tick, so this second check
                // avoids re-arming a disposed timer.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} => dispose is in progress, exiting without firing the timer");
                    }
                    return;
                }
                // With period 1000ms and a 300ms tick, the busy flag gives 700ms and otherwise
                // 1000ms; a tick longer than the period clamps to 0 and fires at once.
                var delay = TimeSpan.FromMilliseconds(subtractElapsedTickTime
                    ? Math.Max(0, period.TotalMilliseconds - elapsedTickTime.TotalMilliseconds)
                    : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} => planning next tick in {delay}");
                }
                // A zero period keeps the timer one-shot.
                timer.Change(delay, TimeSpan.Zero);
            }
        }
        catch (Exception e)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{this} => unexpected exception", e);
            }
            // Rx OnError ends the subject, so one exception stops ticks for every subscriber.
            tick.OnError(e);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this}: exiting, elapsed time: {elapsedTickTime.TotalMilliseconds:F3} ms");
            }
        }
    }
        
    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Delivery takes timerLifetimeSync, so observers never run in parallel and teardown waits
        // for an in-progress delivery.
        return tick.Synchronize(timerLifetimeSync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(formattedName.Value);
    }

    private void EnsureDisposalTimerResources()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{this} => releasing timer resources");
        }
        lock (timerLifetimeSync)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} => releasing lifetime sync, disposing underlying timer {timer}");
            }
            // Setting the field to null under the lock is what the null checks in DoTick observe.
            timer?.Dispose();
            timer = null;
        }
    }
}
