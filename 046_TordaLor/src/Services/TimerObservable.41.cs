/*
 * Produces an observable tick sequence from a System.Threading.Timer whose ticks never overlap.
 * Each callback stops the timer, pushes the next counter value to a subject, then rearms the timer
 * for one more shot. The wait after a tick is either the full interval or the interval minus the
 * time observers spent handling the tick. One lock guards the timer field, and is shared by the
 * callback, the disposal action registered in the constructor and subscriber notifications. Once
 * disposal nulls the timer, no later rearm happens.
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
    private readonly bool adjustDueTimeToCompensateExecutionTime;
    private readonly ISubject<long> publisher = new Subject<long>();

    private readonly object gate = new();
    private readonly Lazy<string> name;

    private long sequenceCounter;
    private Timer timer;
    private readonly string timerName;

    public TimerObservable(
        string timerName,
        TimeSpan dueTime,
        TimeSpan interval,
        bool adjustDueTimeToCompensateExecutionTime)
    {
        this.timerName = timerName;

        name = new Lazy<string>(() =>
        {
            var formattedName = string.IsNullOrEmpty(timerName) ? timerName : @"<null>" + timerName;
            return dueTime == TimeSpan.Zero
                ? $"({formattedName}, {interval.TotalMilliseconds:F0}ms)"
                : $"({formattedName}, {dueTime.TotalMilliseconds:F0}ms, {interval.TotalMilliseconds:F0}ms)";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{this} initializing");
        }

        this.interval = interval;
        this.adjustDueTimeToCompensateExecutionTime = adjustDueTimeToCompensateExecutionTime;

        // The timer is created disarmed and only started on the next line, so the field is already
        // assigned before the first callback can run and check it.
        timer = new Timer(Emit, null, Timeout.InfiniteTimeSpan, TimeSpan.FromMilliseconds(Timeout.Infinite));
        timer.Change(dueTime, TimeSpan.FromMilliseconds(Timeout.Infinite));

        // Registered with Anchors to run on disposal; nulling the timer under the lock is what
        // makes a running Emit stop before rearming.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} cleanup");
            }

            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} disposing timer {timer}");
                }

                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void Emit(object state)
    {
        var start = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} Emit function started");
            }

            lock (gate)
            {
                if (this.timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} Emit function started, but timer was disposed");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} Timer was found, stopping it");
                }

                // Stopping the timer before notifying means a slow observer cannot cause a second
                // callback to run in parallel with this one.
                this.timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var startTimestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} timer is stopped, notifying observers");
            }

            // The counter starts at zero and only this one-shot callback increments it, so values
            // rise by one per tick.
            publisher.OnNext(sequenceCounter++);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} observers notified, calculating next due time");
            }

            // Observer handling time from Stopwatch ticks: with a 1000ms interval and compensation
            // on, 300ms of handling gives a next due time of 700ms, while 1200ms clamps to 0 and
            // fires at once.
            start = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startTimestamp) / Stopwatch.Frequency);

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} Timer was disposed, aborting operation");
                    }

                    return;
                }

                var calculatedDueTime = TimeSpan.FromMilliseconds(adjustDueTimeToCompensateExecutionTime
                    ? Math.Max(0, interval.TotalMilliseconds - start.TotalMilliseconds)
                    : interval.TotalMilliseconds);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} next due time is calculated: {calculatedDueTime}");
                }

                // A zero period makes this a single shot, so the sequence continues only through
                // the next Emit.
                timer.Change(calculatedDueTime, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{this} operation failed", ex);
            }

            // When the failure comes before the rearm, the timer stays stopped and no further
            // ticks follow.
            publisher.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} completed in {start.TotalMilliseconds:F1} ms");
            }
        }
    }

    /// <summary>
    ///   Subscribes the specified observer.
    /// </summary>
    /// <param name="observer">The observer.</param>
    /// <returns></returns>
    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Every subscription delivers under the same gate, so notifications and timer disposal
        // never interleave.
        return publisher.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        // The name is built on first use from the captured constructor arguments, so it is already
        // available to the constructor's debug log before the fields are set.
        builder.Append(name.Value);
    }
}
