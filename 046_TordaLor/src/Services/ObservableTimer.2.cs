/*
 * Wraps a System.Threading.Timer as an IObservable<long> that emits an increasing counter starting
 * at zero. The timer is armed as one-shot, and each callback stops it, publishes the next tick,
 * then re-arms it for one more shot, so callbacks do not overlap. In fixed-rate mode the
 * callback's own duration is subtracted from the next delay. The gate lock is shared by the
 * callback, disposal and subscriber delivery, and disposal nulls the timer so a running callback
 * exits at its next check.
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

internal sealed class ObservableTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(ObservableTimer).PrepareLogger();
    private readonly TimeSpan timerInterval;
    private readonly bool isFixedRate;
    private readonly ISubject<long> ticks = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> timerDescription;
    private long counter;
    private Timer timer;
    private readonly string timerName;

    public ObservableTimer(string name, TimeSpan dueTime, TimeSpan interval, bool fixedRate)
    {
        timerName = name;
        timerInterval = interval;
        isFixedRate = fixedRate;

        timerDescription = new Lazy<string>(
            () =>
            {
                // A null or empty name yields the bare tag "[Timer]".
                var timerTag = string.IsNullOrEmpty(name) ? name : $"#{name}";
                string intervalStr;
                if (dueTime == TimeSpan.Zero)
                {
                    intervalStr = $"Interval: {interval.TotalMilliseconds}ms";
                }
                else
                {
                    intervalStr = $"DueTime: {dueTime.TotalMilliseconds}ms, Interval: {interval.TotalMilliseconds}ms";
                }

                return $"[Timer{timerTag}] {intervalStr}";
            });

        // Created with an infinite period, so it fires once after dueTime and the callback
        // schedules each later shot.
        timer = new Timer(
            state =>
            {
                var callbackDuration = TimeSpan.Zero;
                try
                {
                    lock (gate)
                    {
                        if (timer == null)
                        {
                            return;
                        }

                        // Stops further firing while subscribers handle the tick.
                        timer.Change(-1, -1);
                    }

                    var st = Stopwatch.GetTimestamp();

                    ticks.OnNext(counter++);

                    callbackDuration = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - st) / Stopwatch.Frequency);

                    lock (gate)
                    {
                        if (timer == null)
                        {
                            return;
                        }

                        // Example: interval 1000ms and a 300ms callback give 700ms in fixed-rate
                        // mode and 1000ms otherwise; a callback longer than the interval gives 0,
                        // firing again at once.
                        var nextInterval = TimeSpan.FromMilliseconds(isFixedRate ? Math.Max(0, timerInterval.TotalMilliseconds - callbackDuration.TotalMilliseconds) : timerInterval.TotalMilliseconds);

                        // A zero period keeps the timer one-shot.
                        timer.Change(nextInterval, TimeSpan.Zero);
                    }
                }
                catch (Exception ex)
                {
                    // An exception here ends the sequence with OnError, and the timer is not
                    // re-armed if Change was not yet reached.
                    ticks.OnError(ex);
                }
            },
            null,
            dueTime,
            TimeSpan.FromMilliseconds(-1));

        // Tied to Anchors, so disposing this object disposes the timer under the gate.
        Disposable.Create(
            () =>
            {
                lock (gate)
                {
                    var existingTimer = timer;
                    if (existingTimer == null)
                    {
                        return;
                    }

                    existingTimer.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each delivery takes the gate lock, so disposal waits for a notification in progress to
        // finish.
        return ticks.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(timerDescription.Value);
    }
}
