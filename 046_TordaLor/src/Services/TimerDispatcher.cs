/*
 * Publishes a rising tick count (0, 1, 2, …) to subscribers from a System.Threading.Timer. The
 * timer never runs periodically. Each tick disables it, pushes the next number, and then re-arms
 * it once for the following interval. The constructor's `period` sets only the delay before the
 * first tick. `initialDelay` sets the gap between later ticks, and this gap can be shortened by
 * the time the subscribers took. Disposal and the tick handler share the `gate` lock and use a
 * null `timer` as the sign that the dispatcher is destroyed.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerDispatcher : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerDispatcher).PrepareLogger();
    private readonly TimeSpan initialDelay;
    private readonly bool correctTimings;
    private readonly ISubject<long> innerSubject = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> toStringValue;
    private long sequenceNumber;
    private Timer timer;
    private readonly string name;

    public TimerDispatcher(string name, TimeSpan period, TimeSpan initialDelay, bool correctTimings)
    {
        this.name = name;
        toStringValue = new Lazy<string>(
            () =>
            {
                // When name is null or empty it is used as is, so the text shows no track label.
                var baseProperties = string.IsNullOrEmpty(name) ? name : $"track={name}";
                return period == TimeSpan.Zero
                    ? $"TimerDispatcher({baseProperties}, period={initialDelay.TotalMilliseconds:F0}ms)"
                    : $"TimerDispatcher({baseProperties}, period={period.TotalMilliseconds:F0}ms -> {initialDelay.TotalMilliseconds:F0}ms)";
            });
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Creating new timer");
        }
        this.initialDelay = initialDelay;
        this.correctTimings = correctTimings;
        // Due time is `period` and the period is -1 (infinite), so this fires only once. Later
        // ticks come from the Change call in OnTimerTick.
        timer = new Timer(OnTimerTick, default, period, TimeSpan.FromMilliseconds(-1));
        // Registered on Anchors, so this runs when the dispatcher is disposed. It frees the timer
        // under the lock and sets it to null, which the tick handler checks.
        Disposable.Create(
                () =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[TimerDispatcher] DISPOSING dispatcher ID={GetHashCode()} {this}");
                    }

                    lock (gate)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[{this}] Disposing timer {timer}");
                        }

                        timer?.Dispose();
                        timer = null;
                    }
                })
            .AddTo(Anchors);
    }

    public string TimerName => name;
    
    private void OnTimerTick(object state)
    {
        var executionPeriod = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] About to publish");
            }

            lock (gate)
            {
                // A tick queued just before disposal still reaches this point, so it must stop
                // here.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] SKIPPING ON TICK - DESTROYED");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disabling timer");
                }

                // Disarms the timer before publishing, so a slow subscriber cannot cause a second
                // tick to overlap this one.
                timer.Change(-1, -1);
            }

            var startAt = Stopwatch.GetTimestamp();
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] About to do ON TICK");
                }

                // Runs outside the lock on purpose. Each subscription already takes `gate` through
                // Synchronize, and sequenceNumber is only changed here, while the timer is
                // disarmed.
                innerSubject.OnNext(sequenceNumber++);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Completed ON TICK");
                }
            }
            executionPeriod = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - startAt) / Stopwatch.Frequency);
            lock (gate)
            {
                // Disposal may happen while subscribers are running, and the timer must not be
                // re-armed after that.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] SKIPPING SETTING NEXT TICK ON TICK - DESTROYED");
                    }

                    return;
                }

                // With correctTimings, a 1000 ms interval and 300 ms spent in subscribers give a
                // next tick in 700 ms. At 1200 ms the result is clamped to 0, so the tick fires at
                // once.
                var nextTickIn = TimeSpan.FromMilliseconds(correctTimings ? Math.Max(0, initialDelay.TotalMilliseconds - executionPeriod.TotalMilliseconds) : initialDelay.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Setting next tick ON TICK next_tick={nextTickIn}");
                }
                // A zero period again makes this a single firing, keeping the disarm/re-arm cycle.
                timer.Change(nextTickIn, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] ON TICK FAILED", ex);
            }

            // OnError ends the subject for all subscribers. When a subscriber throws, the re-arm
            // step is skipped, so no further ticks follow.
            innerSubject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] ON TICK IS FINISHED - execution lasted {executionPeriod.TotalMilliseconds:F2}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize(gate) makes each notification to this observer take the same lock used by
        // disposal and rescheduling.
        return innerSubject.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(toStringValue.Value);
    }
}
