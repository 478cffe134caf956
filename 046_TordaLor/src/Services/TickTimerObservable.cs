/*
 * Exposes a tick counter as an observable, driven by a one-shot System.Threading.Timer that is
 * re-armed only after subscribers have handled the current tick, so ticks never overlap. Each
 * callback disarms the timer under gate, emits the next counter value, then schedules the next
 * tick under gate, optionally minus the time the subscribers took. Disposal takes the same lock,
 * disposes the timer and nulls it, and the callback checks for null before and after emitting.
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

internal sealed class TickTimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickTimerObservable).PrepareLogger();

    private readonly TimeSpan period;

    private readonly bool compensateExecutionTime;

    private readonly ISubject<long> subject;

    private readonly object gate;

    private readonly Lazy<string> description;

    /// <summary>
    /// Starts at zero and is incremented only in OnTimerTick, which never runs concurrently with
    /// itself because the timer fires once per arming.
    /// </summary>
    private long tickCounter;

    /// <summary>
    /// Null once disposed, and the callback treats null as the signal to stop.
    /// </summary>
    private Timer timer;

    private readonly string timerName;

    public TickTimerObservable(string timerName, TimeSpan dueTime, TimeSpan period, bool compensateExecutionTime)
    {
        subject = new Subject<long>();
        gate = new object();
        description = new Lazy<string>(() =>
        {
            // A null or empty name is kept as is, so the description has no name part; otherwise a
            // resolved label is prepended.
            var name = string.IsNullOrEmpty(timerName) ? timerName : ResourceStrings.GetString(29045) + timerName;
            var periodText = period.TotalMilliseconds.ToString(ResourceStrings.GetString(29051));
            // A zero due time is left out of the description; otherwise it appears before the
            // period.
            if (dueTime == TimeSpan.Zero)
            {
                return $"{ResourceStrings.GetString(28992)}{name}{ResourceStrings.GetString(29053)}{periodText}{ResourceStrings.GetString(29054)}";
            }
            var dueTimeText = dueTime.TotalMilliseconds.ToString(ResourceStrings.GetString(29051));
            return $"{ResourceStrings.GetString(28992)}{name}{ResourceStrings.GetString(29053)}{dueTimeText}{ResourceStrings.GetString(28996)}{periodText}{ResourceStrings.GetString(29054)}";
        });
        this.timerName = timerName;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{ResourceStrings.GetString(31693)}{this}{ResourceStrings.GetString(31630)}");
        }
        this.period = period;
        this.compensateExecutionTime = compensateExecutionTime;
        // A period of -1 ms is Timeout.Infinite, so the timer fires once after dueTime and
        // OnTimerTick re-arms it each time.
        timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1));
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(28941)}{this}{ResourceStrings.GetString(28954)}");
            }
            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{ResourceStrings.GetString(28941)}{this}{ResourceStrings.GetString(28851)}{timer}");
                }
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void OnTimerTick(object state)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(31447)}{this}{ResourceStrings.GetString(31384)}");
            }

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{ResourceStrings.GetString(31447)}{this}{ResourceStrings.GetString(30738)}");
                    }
                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{ResourceStrings.GetString(31447)}{this}{ResourceStrings.GetString(18370)}");
                }
                timer.Change(-1, -1);
            }

            var startTimestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(31447)}{this}{ResourceStrings.GetString(18342)}");
            }
            // Subscribe's Synchronize wrapper takes gate for each delivery, so disposal waits for
            // a tick in progress. A subscriber exception skips the reschedule below, so ticking
            // stops.
            subject.OnNext(tickCounter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(31447)}{this}{ResourceStrings.GetString(16474)}");
            }
            // Example: a timestamp difference of 150,000 at a frequency of 10,000,000 gives 0.015
            // s, that is 15 ms.
            elapsed = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - startTimestamp) / Stopwatch.Frequency);

            lock (gate)
            {
                // Disposal may have happened while subscribers ran; returning without Change
                // leaves the timer stopped.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{ResourceStrings.GetString(31447)}{this}{ResourceStrings.GetString(16425)}");
                    }
                    return;
                }

                // With compensation and a 100 ms period, 15 ms of work gives 85 ms, and 130 ms
                // clamps to 0 so the next tick fires at once. Without compensation the full 100 ms
                // is used, so ticks drift by the work time.
                var nextDueTime = TimeSpan.FromMilliseconds(compensateExecutionTime
                    ? Math.Max(0d, period.TotalMilliseconds - elapsed.TotalMilliseconds)
                    : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{ResourceStrings.GetString(31447)}{this}{ResourceStrings.GetString(19970)}{nextDueTime}");
                }
                // A zero period makes this another single firing.
                timer.Change(nextDueTime, TimeSpan.Zero);
            }
        }
        catch (Exception e)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{ResourceStrings.GetString(31447)}{this}{ResourceStrings.GetString(19875)}", e);
            }
            // After OnError the Subject ends the sequence for subscribers.
            subject.OnError(e);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                var elapsedText = elapsed.TotalMilliseconds.ToString(ResourceStrings.GetString(19801));
                Log.Debug($"{ResourceStrings.GetString(31447)}{this}{ResourceStrings.GetString(19817)}{elapsedText}{ResourceStrings.GetString(19736)}");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return subject.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(description.Value);
    }
}
