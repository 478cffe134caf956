/*
 * Publishes an increasing counter (0, 1, 2, …) on a self-rescheduling one-shot timer. Each tick
 * stops the timer, publishes outside the lock, and then re-arms the timer for the next period, so
 * ticks never overlap. Disposal through Anchors nulls the timer under syncRoot. A tick that sees
 * null returns without publishing or re-arming. Subscribers are synchronized on the same lock.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan duration;
    private readonly bool accountForExecutionTime;
    private readonly ISubject<long> subject;
    private readonly object syncRoot = new();
    /// <summary>
    /// Built lazily so the display text is only formatted when ToString output is first needed.
    /// </summary>
    private readonly Lazy<string> userFriendlyName;

    private long counter;
    private Timer timer;
    private readonly string timerName;

    public TimerObservable(string timerName, TimeSpan dueTime, TimeSpan duration, bool accountForExecutionTime)
    {
        subject = new Subject<long>();

        userFriendlyName = new Lazy<string>(() =>
        {
            var prefix = string.IsNullOrEmpty(timerName) ? timerName : $"Name:{timerName}";
            var durationSuffix = dueTime == TimeSpan.Zero ? "" : $", DueTime:{dueTime.TotalMilliseconds:F0} ms";
            return $"{prefix}{durationSuffix} (Period:{duration.TotalMilliseconds:F0} ms)";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Creating timer");
        }

        this.duration = duration;
        this.accountForExecutionTime = accountForExecutionTime;

        lock (syncRoot)
        {
            // A period of -1 ms disables repetition, so the timer fires once after dueTime and
            // each Tick re-arms it.
            timer = new Timer(Tick, null, dueTime, TimeSpan.FromMilliseconds(-1));
        }
        
        // The timer is cleared under syncRoot, so a Tick already running sees null at its next
        // locked check and stops re-arming.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Disposing timer");
            }
            lock (syncRoot)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disposing timer={timer}");
                }
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
        this.timerName = timerName;
    }

    public string TimerName => timerName;

    private void Tick(object state)
    {
        var syncStart = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Processing tick");
            }
            
            lock (syncRoot)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Critical section ENTERED: timer==null");
                    }
                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Critical section ENTERED: using timer");
                }
                // Stopping the timer before publishing keeps a slow subscriber from causing a
                // second concurrent Tick.
                timer.Change(-1, -1);
            }

            var publishStart = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Publication ENTERED");
            }
            // OnNext runs outside the lock, so disposal can proceed while subscribers handle the
            // value.
            subject.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Publication EXITED");
            }

            // This measures only the time spent in OnNext, converted from Stopwatch ticks to
            // seconds.
            syncStart = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - publishStart)/(float)Stopwatch.Frequency);

            lock (syncRoot)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Critical section ENTERED: using timer==null");
                    }
                    return;
                }
                // With accountForExecutionTime, the publish time is subtracted from the period and
                // clamped at zero. For example, a 1000 ms period with a 300 ms publish waits 700
                // ms, and a 1500 ms publish waits 0 ms.
                var timeToWait = TimeSpan.FromMilliseconds(accountForExecutionTime ? Math.Max(0, duration.TotalMilliseconds - syncStart.TotalMilliseconds) : duration.TotalMilliseconds);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Critical section ENTERED: using timer, time to wait: {timeToWait}");
                }
                
                // A zero period makes this another single firing, so the next Tick repeats the
                // stop-publish-rearm cycle.
                timer.Change(timeToWait, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Unexpected exception in Timer", ex);
            }
            // The exception path skips re-arming, and the timer was already stopped, so no further
            // ticks follow the error.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Processing of tick finished in {syncStart.TotalMilliseconds:F}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Observer calls take syncRoot, the same lock that guards timer changes and disposal.
        return subject.Synchronize(syncRoot).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(userFriendlyName.Value);
    }
}
