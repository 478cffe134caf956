/*
 * Publishes a rising counter, starting at 0, to subscribers from a System.Threading.Timer that
 * fires once and is re-armed after each tick, so ticks never overlap. Each tick disarms the timer
 * under syncRoot, pushes the counter through the subject, measures how long that took, then
 * re-arms it. With useExactTime the next wait is shortened by that time. Disposal through Anchors
 * nulls the timer under the same lock, so a tick in progress sees null and stops. An exception
 * during a tick goes to subscribers as OnError.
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

internal sealed class IntervalObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(IntervalObservable).PrepareLogger();

    private readonly TimeSpan interval;
    private readonly bool useExactTime;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object syncRoot = new object();
    private readonly Lazy<string> timerDescription;

    private long counter;
    private Timer timer;

    public IntervalObservable(string timerName, TimeSpan initialDelay, TimeSpan interval, bool useExactTime)
    {
        // Lazy, so the description is only built the first time ToString formats this instance.
        timerDescription = new Lazy<string>(() => FormatTimerName(timerName, initialDelay, interval));
        TimerName = timerName;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Instance created");
        }

        this.interval = interval;
        this.useExactTime = useExactTime;

        // A period of -1 ms turns off periodic firing: the timer fires once after initialDelay,
        // and OnTimerTick schedules every later tick itself.
        this.timer = new Timer(OnTimerTick, null, initialDelay, TimeSpan.FromMilliseconds(-1));
        // Runs under syncRoot so it cannot interleave with the null checks and Change calls in
        // OnTimerTick; after it, any tick that was already queued returns at the null check.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Dispose invoked");
            }
            lock (syncRoot)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{ResourceStrings.GetString(2881)}{this}{ResourceStrings.GetString(16032)}{timer}");
                }
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName { get; }

    private void OnTimerTick(object arg)
    {
        var executionTime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Started execution");
            }

            lock (syncRoot)
            {
                if (timer is null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer was already disposed gracefully");
                    }
                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Changing delay to infinite");    
                }
                // Cancels any pending firing while subscribers run, so a slow callback cannot
                // start a second tick.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            var startTimestamp = Stopwatch.GetTimestamp();

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Timer is being disposed");
            }
            
            // Each subscriber's handler runs holding syncRoot (see Subscribe), so disposal waits
            // until the handler returns.
            subject.OnNext(counter++);
            
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Callback invoked");
            }

            executionTime = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startTimestamp) / Stopwatch.Frequency);
            // Checked again because the instance may have been disposed while subscribers ran.
            lock (syncRoot)
            {
                if (timer is null)
                {
                    if (Log.IsDebugEnabled)
                    {
                       Log.Debug($"[{this}] Timer was already disposed gracefully");
                    }
                    return;
                }
            
                // Example: interval 1000 ms and callback 300 ms give 700 ms with useExactTime, so
                // ticks start 1000 ms apart; a 1500 ms callback clamps to 0. Without useExactTime
                // the wait stays 1000 ms, so ticks start 1300 ms apart.
                var interval = TimeSpan.FromMilliseconds(this.useExactTime ? Math.Max(0, this.interval.TotalMilliseconds - executionTime.TotalMilliseconds) : this.interval.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Timer rescheduled, duration: {interval}");
                }
                // A zero period makes this another single firing, not a periodic one.
                timer.Change(interval, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Caught an error", ex);
            }
            // The exception path never reaches the re-arm step, so no further ticks follow an
            // error.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Execution finished in {executionTime.TotalMilliseconds:F1}ms");
            }
        }
    }
    
    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each subscription gets its own wrapper that delivers notifications while holding
        // syncRoot.
        return subject.Synchronize(syncRoot).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(timerDescription.Value);
    }

    private static string FormatTimerName(string timerName, TimeSpan initialDelay, TimeSpan interval)
    {
        // A null or empty name is kept as it is; any other name gets a resource-string prefix.
        var name = string.IsNullOrEmpty(timerName) ? timerName : ResourceStrings.GetString(4093) + timerName;
        var numberFormat = ResourceStrings.GetString(4040);
        // With no initial delay, the delay part is left out of the description.
        if (initialDelay == TimeSpan.Zero)
        {
            return $"{ResourceStrings.GetString(4095)}{name}{ResourceStrings.GetString(3101)}{interval.TotalMilliseconds.ToString(numberFormat)}{ResourceStrings.GetString(4035)}";
        }

        return $"{ResourceStrings.GetString(4095)}{name}{ResourceStrings.GetString(3101)}{initialDelay.TotalMilliseconds.ToString(numberFormat)}{ResourceStrings.GetString(2984)}{interval.TotalMilliseconds.ToString(numberFormat)}{ResourceStrings.GetString(4035)}";
    }
}
