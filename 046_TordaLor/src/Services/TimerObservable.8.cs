/*
 * Turns a System.Threading.Timer into an observable stream of tick counts. The timer fires once
 * after dueTime and, instead of running periodically, re-arms itself by hand after each callback.
 * Each callback disarms it under syncRoot, pushes the counter to subscribers on the timer thread,
 * measures how long that took, and schedules the next single firing. Disposal through Anchors
 * nulls the timer under the same lock, and both lock blocks in the callback check for that to
 * stop. Subscriber calls also take syncRoot, so disposal waits for a delivery in progress.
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
    private readonly TimeSpan interval;
    private readonly bool ignoreIfNoSignals;
    private readonly ISubject<long> sequence;
    private readonly object syncRoot = new();
    private readonly Lazy<string> tostringImpl;

    /// <summary>
    /// First value emitted is 0, then 1, 2 and so on.
    /// </summary>
    private long callbackCounter;
    private Timer timer;

    public TimerObservable(string name, TimeSpan dueTime, TimeSpan interval, bool ignoreIfNoSignals)
    {
        sequence = new Subject<long>();

        TimerName = name;

        tostringImpl = new Lazy<string>(() =>
        {
            var displayName = string.IsNullOrEmpty(name) ? name : "N/A" + name;
            return dueTime == TimeSpan.Zero
                ? $"Tmr('{displayName}', DueTime: {interval.TotalMilliseconds}ms)"
                : $"Tmr('{displayName}', Timeout: {dueTime.TotalMilliseconds}ms, DueTime: {interval.TotalMilliseconds}ms)";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Created {this}");
        }

        this.interval = interval;
        this.ignoreIfNoSignals = ignoreIfNoSignals;

        // Created disarmed so the timer field is assigned before any callback can run; Change then
        // schedules one firing after dueTime, and the -1 ms period means no repeat.
        timer = new Timer(TimerElapsed, null, Timeout.Infinite, Timeout.Infinite);
        timer.Change(dueTime, TimeSpan.FromMilliseconds(-1));
        CreateTimerDisposable().AddTo(Anchors);
    }

    public string TimerName { get; }

    private void TimerElapsed(object state)
    {
        var delay = TimeSpan.Zero;
            
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - timer elapsed");
            }

            lock (syncRoot)
            {
                if ((timer == null))
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} - timer disposed, exiting...");
                    }
                    
                    return;
                }
                
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} - disabling timer");
                }

                // Disarmed before emitting, so a slow subscriber is not overlapped by another
                // tick.
                timer.Change(Timeout.Infinite, Timeout.Infinite);

            }

            var startedAt = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - preparing callback");
            }

            sequence.OnNext(callbackCounter++);
            
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - callback completed");
            }

            // Elapsed stopwatch ticks divided by ticks per second give the callback time in
            // seconds.
            delay = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startedAt) / (float)Stopwatch.Frequency);

            lock (syncRoot)
            {
                if ((timer == null))
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} - Timer disposed, exiting...");
                    }
                    
                    return;
                }

                // With interval 1000 ms and a 300 ms callback, ignoreIfNoSignals gives 700 ms; a
                // 1500 ms callback gives 0, firing at once. Without the flag the wait is always
                // the full 1000 ms after the callback ends.
                var nextIn = TimeSpan.FromMilliseconds(ignoreIfNoSignals 
                    ? Math.Max(0, interval.TotalMilliseconds - delay.TotalMilliseconds) 
                    : interval.TotalMilliseconds);
                
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} - enabling timer on next {nextIn}");
                }

                // A zero period makes this another single firing, keeping the re-arm-per-callback
                // cycle.
                timer.Change(nextIn, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{this} - timer error", ex);
            }

            // An exception skips the re-arm above, so the timer stays disarmed, and the error also
            // ends the subject's sequence for its subscribers.
            sequence.OnError(ex);

        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - ElapsedAt, delay={delay.TotalMilliseconds:0.0###}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize on syncRoot runs each observer call under the same lock as the timer checks
        // and disposal.
        return sequence.Synchronize(syncRoot).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(tostringImpl.Value);
    }

    private IDisposable CreateTimerDisposable()
    {
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - disposed");
            }

            lock (syncRoot)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} - disposing timer {timer}");
                }

                // Setting the field to null is what the callback checks to stop; the
                // null-conditional call lets a second disposal do nothing.
                timer?.Dispose();
                timer = null;
            }
        });
    }
}
