/*
 * Publishes an increasing event index to subscribers from a thread-pool timer that fires once and
 * is re-armed only after the subscribers of the current event return, so one event finishes before
 * the next is scheduled. Each tick disarms the timer under gate, pushes the index through the
 * subject, measures how long that took and then schedules the next tick. Unless the timer was
 * disposed in the meantime, that next tick is due either a full interval later or the interval
 * minus the handler time. Disposal, registered on Anchors, nulls the timer under the same gate,
 * and both checks in the tick look for that null to stop. Subscriptions are synchronized on that
 * gate too.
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

internal sealed class IntervalTimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(IntervalTimerObservable).PrepareLogger();
    private readonly TimeSpan interval;
    private readonly bool compensateExecutionTime;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> description;
    /// <summary>
    /// Incremented after each push, so the first event carries 0, then 1, 2 and so on.
    /// </summary>
    private long eventIndex;
    private Timer timer;
    private readonly string timerName;

    public IntervalTimerObservable(string name, TimeSpan dueTime, TimeSpan period, bool compensateForExecutionTime)
    {
        timerName = name;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{this} - creating timer");
        }

        description = new Lazy<string>(
            () =>
            {
                var text = (!string.IsNullOrEmpty(name)) ? name : $"AnonymosTimer#{name}";
                return (dueTime != TimeSpan.Zero) ? $"{text}(Delay={dueTime.TotalMilliseconds}ms, Period={period.TotalMilliseconds}ms)" : $"{text}(Delay=NotSet, Period={period.TotalMilliseconds}ms)";
            });
        interval = period;
        compensateExecutionTime = compensateForExecutionTime;
        // A period of -1 ms means no periodic signaling, so this fires once after dueTime and
        // HandleTimerTick re-arms it itself.
        timer = new Timer(HandleTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        // Runs when Anchors is disposed; setting timer to null inside gate is the signal both null
        // checks in HandleTimerTick rely on.
        Disposable.Create(
                () =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} - disposing timer {timer}");
                    }

                    lock (gate)
                    {
                        if (timer != null)
                        {
                            timer.Dispose();
                        }

                        timer = null;
                    }
                })
            .AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void HandleTimerTick(object state)
    {
        var timeSpan = TimeSpan.Zero;

        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} Starting event...");
            }

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} Not rescheduling next iteration, because Timer is not set");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} Disarming timer for the duration of the event");
                }

                // Stops further firing while subscribers run; the timer is only re-armed at the
                // end of the tick.
                timer.Change(-1, -1);
            }

            var timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} Executing event...");
            }

            // An exception thrown by an observer reaches the catch below, which forwards it
            // through OnError; the reschedule step is then skipped, so the timer stays disarmed.
            subject.OnNext(eventIndex++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} Completed event execution...");
            }

            timeSpan = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timestamp) / (float)Stopwatch.Frequency);
            lock (gate)
            {
                // Disposal may have happened while subscribers were running.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} Not rescheduling next iteration, because Timer is not set(Was event Completed)");
                    }

                    return;
                }

                // Example: with an interval of 1000 ms and handlers taking 300 ms, the compensated
                // due time is 700 ms and the plain one is 1000 ms; handlers taking 1500 ms clamp
                // the compensated value to 0, so the next tick fires at once.
                var timeSpan2 = TimeSpan.FromMilliseconds(compensateExecutionTime ? Math.Max(0.0, interval.TotalMilliseconds - timeSpan.TotalMilliseconds) : interval.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} Rescheduling timer, dueTime: {timeSpan2}");
                }

                // A zero period keeps the timer one-shot, so each tick schedules exactly one
                // following tick.
                timer.Change(timeSpan2, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{this}: exception during event execution", ex);
            }

            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} Completed event in {timeSpan.TotalMilliseconds:F0}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize on gate delivers notifications while holding the same lock as the disarm,
        // reschedule and dispose blocks, so disposal waits for a delivery in progress.
        return subject.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        // The description is built on first use and cached by the Lazy.
        builder.Append(description.Value);
    }
}
