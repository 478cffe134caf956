/*
 * Publishes a counter (0, 1, 2, ...) to subscribers from a System.Threading.Timer that runs as a
 * one-shot and is re-armed after each tick, so ticks never overlap. Each fire disarms the timer
 * under timerLocker, pushes the next count through the subject, then schedules the next fire. It
 * can shorten that wait by the time subscribers took. Disposing the anchors releases the timer,
 * and a fire that then finds it null returns quietly.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private readonly TimeSpan timerInterval;
    private readonly bool adjustTimerInterval;

    private readonly ISubject<long> pulse = new Subject<long>();
    /// <summary>
    /// Guards the timer field and also serializes observer callbacks through Synchronize.
    /// </summary>
    private readonly object timerLocker = new();

    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
    private readonly Lazy<string> name;
    private long tickCount;
    private System.Threading.Timer timer;

    private readonly string timerName;

    public TimerObservable(
        string timerName,
        TimeSpan startDelay,
        TimeSpan timerInterval,
        bool adjustTimerInterval)
    {
        this.timerName = timerName;
        name = new Lazy<string>(
            () =>
            {
                // A null or empty timerName stays as it is; otherwise the prefix becomes "wtimer "
                // plus the name.
                var namePrefix = string.IsNullOrEmpty(timerName) ? timerName : "wtimer " + timerName;
                if (startDelay != TimeSpan.Zero)
                {
                    // For example, name "poll" with a 500 ms delay and a 1000 ms interval yields
                    // "wtimer poll[500ms~1000ms]".
                    return $"{namePrefix}[{startDelay.TotalMilliseconds:F0}ms~{timerInterval.TotalMilliseconds:F0}ms]";
                }

                return $"{namePrefix}[{timerInterval.TotalMilliseconds:F0}ms]";
            });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Configuring timer {this}");
        }

        this.timerInterval = timerInterval;

        // On dispose this nulls the timer under the lock, so any later or in-flight fire sees null
        // and stops without re-arming.
        Disposable.Create(
            () =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Disposing timer {this}");
                }

                lock (timerLocker)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Timer {this} releasing {timer}");
                    }

                    timer?.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);

        // Fires once after startDelay with periodic signaling disabled, and TimerFire re-arms it
        // each time.
        timer = new System.Threading.Timer(TimerFire, null, startDelay, TimeSpan.FromMilliseconds(-1));

        this.adjustTimerInterval = adjustTimerInterval;
    }

    public string TimerName => timerName;

    private void TimerFire(object state)
    {
        var exceution = TimeSpan.Zero;
        var sw = 0L;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} Timer fired");
            }

            lock (timerLocker)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} Timer is null, skipping");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} Switching off timer");
                }

                // Disarms the timer so that no second fire can start while subscribers are still
                // running.
                timer.Change(-1, -1);
            }

            sw = System.Diagnostics.Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} Pushing pulse signal");
            }

            pulse.OnNext(tickCount++);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} Signal processed");
            }

            // Elapsed Stopwatch ticks divided by Frequency give the seconds spent delivering the
            // tick.
            exceution = TimeSpan.FromSeconds(
                (float) (System.Diagnostics.Stopwatch.GetTimestamp() - sw) /
                System.Diagnostics.Stopwatch.Frequency);

            lock (timerLocker)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} Timer is null, skipping (after fire)");
                    }

                    return;
                }

                // With adjustment on, a 1000 ms interval and 300 ms of handling give a 700 ms
                // wait, while 1200 ms of handling clamps the wait to 0 for an immediate fire.
                var newInterval = TimeSpan.FromMilliseconds(adjustTimerInterval
                    ? Math.Max(
                        0,
                        timerInterval.TotalMilliseconds - exceution.TotalMilliseconds)
                    : timerInterval.TotalMilliseconds);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} Setting timer interval to {newInterval}");
                }

                timer.Change(newInterval, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{this} Exception occurred during timer fire, ignored", ex);
            }

            // OnError ends the subject's sequence. If the failure came before the final Change,
            // the timer stays disarmed.
            pulse.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} Timer spam information: pulse processed for {exceution.TotalMilliseconds:F1}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Wraps each observer with Synchronize on timerLocker, so its callbacks run under the same
        // lock as the timer bookkeeping.
        return pulse.Synchronize(timerLocker).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(name.Value);
    }
}
