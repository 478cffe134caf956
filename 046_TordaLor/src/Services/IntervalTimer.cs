/*
 * Emits an increasing counter (0, 1, 2…) to subscribers from a one-shot timer that re-arms itself
 * after each tick, so ticks don't overlap. Each tick disarms the timer, pushes the value, measures
 * how long subscribers took, then schedules the next tick either a full interval later or, when
 * firing immediately, the interval minus that time. The lock on syncObj is shared by the tick,
 * disposal and subscriber notification. Disposal nulls the timer, so a tick that arrives later
 * stops at its null check.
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

internal sealed class IntervalTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(IntervalTimer).PrepareLogger();

    private readonly TimeSpan interval;
    private readonly bool isFireNextImmediately;
    private readonly ISubject<long> sequence = new Subject<long>();
    private readonly object syncObj = new();

    private readonly Lazy<string> toStringCache;

    private long counter;
    private Timer timer;

    public IntervalTimer(
        string name, 
        TimeSpan dueTime,
        TimeSpan interval, 
        bool fireNextImmediately)
    {
        TimerName = name;
        toStringCache = new Lazy<string>(
            () =>
            {
                var implName = string.IsNullOrEmpty(name) ? name : $"@{name}";
                if (dueTime == TimeSpan.Zero)
                {
                    return $"Name={implName}, Interval:{interval.TotalMilliseconds:F0}(ms)";
                }
                else
                {
                    return $"Name={implName}, Interval:{dueTime.TotalMilliseconds:F0}(ms)/{interval.TotalMilliseconds:F0}(ms)";
                }
            });
        this.interval = interval;
        isFireNextImmediately = fireNextImmediately;

        // A period of -1 (infinite) makes the timer one-shot, and TimerTick re-arms it.
        timer = new Timer(TimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1));

        Disposable.Create(
            () =>
            {
                lock (syncObj)
                {
                    if (timer is null)
                    {
                        return;
                    }

                    timer.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
    }

    public string TimerName { get; }

    private void TimerTick(object state)
    {
        var timerTickDuration = TimeSpan.Zero;
        try
        {
            lock (syncObj)
            {
                if (timer is null)
                {
                    return;
                }

                timer.Change(-1, -1);
            }

            var stopwatch = Stopwatch.GetTimestamp();
            sequence.OnNext(counter++);
            // Elapsed stopwatch ticks divided by Stopwatch.Frequency give the seconds spent inside
            // subscribers.
            timerTickDuration = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - stopwatch) / (float) Stopwatch.Frequency);

            lock (syncObj)
            {
                if (timer is null)
                {
                    return;
                }

                // Example: with a 1000 ms interval and a 300 ms tick, firing immediately waits 700
                // ms, and a 1500 ms tick clamps to 0.
                var dueTime = TimeSpan.FromMilliseconds(isFireNextImmediately
                    ? Math.Max(0, interval.TotalMilliseconds - timerTickDuration.TotalMilliseconds)
                    : interval.TotalMilliseconds);
                timer.Change(dueTime, TimeSpan.Zero);
            }
        }
        catch (Exception e)
        {
            // Any exception, including one thrown by a subscriber, ends the sequence with OnError,
            // and the timer is not re-armed.
            sequence.OnError(e);
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return sequence.Synchronize(syncObj).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder description)
    {
        base.FormatToString(description);
        description.Append(toStringCache.Value);
    }
}
