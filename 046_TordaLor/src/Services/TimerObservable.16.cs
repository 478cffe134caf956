/*
 * Publishes an increasing tick count from a one-shot timer that is re-armed after every tick. Each
 * tick suspends the timer under the lock, pushes the count, then schedules the next tick. The next
 * tick comes after the full idle time or, when synchronize is set, after the idle time minus how
 * long publishing took. Disposal nulls the timer under the same lock, and both checks in a tick
 * treat that null as a stop request. Subscriptions are synchronized on that lock too, so observer
 * calls share it with disposal and rescheduling.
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
    private readonly bool syncronizeTimer;
    private readonly ISubject<long> timeStream = new Subject<long>();
    private readonly object synchronized = new();
    private readonly Lazy<string> toStringCache;
    private long iteration;
    private Timer timer;
    private readonly TimeSpan idleSleep;
    private readonly string timerName;
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    public TimerObservable(string name, TimeSpan initial, TimeSpan idle, bool synchronize)
    {
        // Built lazily for ToString. With a zero initial delay only the idle period is shown: an
        // idle of 250 ms gives "[250ms]". Otherwise both are shown, for example "[100ms, 250ms]".
        toStringCache = new Lazy<string>(() =>
        {
            var prefix = string.IsNullOrEmpty(name) ? name : $"Global timer {name}";
            return initial == TimeSpan.Zero
                ? $"{prefix} [{idle.TotalMilliseconds:F0}ms]"
                : $"{prefix} [{initial.TotalMilliseconds:F0}ms, {idle.TotalMilliseconds:F0}ms]";
        });
        timerName = name;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[GlobalTimerService] Initializing timer {this}");
        }

        idleSleep = idle;
        syncronizeTimer = synchronize;
        // Registered on Anchors so disposing the object stops the timer. A tick already running
        // then sees the null and returns without rescheduling.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[GlobalTimerService] Timer {this} is being disposed");
            }

            lock (synchronized)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[GlobalTimerService] Timer {this} disposing {timer}");
                }

                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);

        // An infinite period makes the timer fire once after the initial delay; TimerTick re-arms
        // it each time.
        timer = new Timer(TimerTick, null, initial, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => timerName;

    private void TimerTick(object state)
    {
        var tickTime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[GlobalTimerService][{this}] Timer tick occured");
            }

            lock (synchronized)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[GlobalTimerService][{this}] Timer is being stopped by request");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[GlobalTimerService][{this}] Suspending timer before I/O");
                }

                // Stops the timer while subscribers run; it is re-armed only after publishing
                // finishes.
                timer.Change(-1, -1);
            }

            var ts = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[GlobalTimerService][{this}] Publishing timer event");
            }

            // Published outside the lock; iteration starts at 0 and increases by one per tick.
            timeStream.OnNext(iteration++);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[GlobalTimerService][{this}] Timer event published");
            }

            tickTime = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - ts) / (float)Stopwatch.Frequency);
            lock (synchronized)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[GlobalTimerService][{this}] Timer is being stopped by request");
                    }

                    return;
                }

                // Example: with an idle of 1000 ms and a 300 ms publish, the delay is 700 ms when
                // synchronized and 1000 ms otherwise. A publish longer than the idle time clamps
                // the delay to 0.
                var periodToSchedule = TimeSpan.FromMilliseconds(syncronizeTimer
                    ? Math.Max(0, idleSleep.TotalMilliseconds - tickTime.TotalMilliseconds)
                    : idleSleep.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[GlobalTimerService][{this}] Scheduling next timer tick after {periodToSchedule}");
                }

                // A zero period keeps the timer one-shot for the next cycle.
                timer.Change(periodToSchedule, TimeSpan.Zero);
            }
        }
        catch (Exception e)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[GlobalTimerService][{this}] Exception in timer callback", e);
            }

            // An exception from a subscriber is forwarded as OnError, and the timer is not
            // re-armed, so ticking stops.
            timeStream.OnError(e);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[GlobalTimerService][{this}] Timer tick processed (took {tickTime.TotalMilliseconds:F1} ms)");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return timeStream.Synchronize(synchronized).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder result)
    {
        base.FormatToString(result);
        result.Append(toStringCache.Value);
    }
}
