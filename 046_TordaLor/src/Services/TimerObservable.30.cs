/*
 * Publishes an IObservable<long> of increasing tick numbers from a threading timer that fires once
 * and is re-armed by hand after each tick. Each tick stops the timer under a lock, pushes the next
 * counter value to subscribers, measures how long they took, and re-arms the timer for either the
 * full period or the period minus that time. Disposal, registered on Anchors, clears the timer
 * under the same lock. The tick checks for that before and after notifying, so a disposed instance
 * stops re-arming. Subscriptions are synchronized on that lock too.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool useCompensation;
    private readonly System.Reactive.Subjects.ISubject<long> subject = new System.Reactive.Subjects.Subject<long>();
    /// <summary>
    /// Guards the timer field and, through Synchronize in Subscribe, also serializes observer
    /// callbacks with the timer stop and re-arm steps.
    /// </summary>
    private readonly object gate = new();
    private readonly Lazy<string> description;
    /// <summary>
    /// Only the timer callback changes this; because the timer is stopped during each tick,
    /// increments do not overlap and values go 0, 1, 2 and so on.
    /// </summary>
    private long tickCounter;
    private Timer timer;
    private readonly string timerName;

    public TimerObservable(string timerName, TimeSpan dueTime, TimeSpan period, bool useCompensation)
    {
        // The description is built once, on first ToString, so constructor logging and every tick
        // log reuse it.
        description = new Lazy<string>(delegate
        {
            var text = string.IsNullOrEmpty(timerName) ? timerName : StringTable.GetString(3975) + timerName;
            var format = StringTable.GetString(3778);
            // A zero due time selects the format that shows only the period; otherwise both due
            // time and period are shown.
            return dueTime == TimeSpan.Zero
                ? $"{StringTable.GetString(3833)}{text}{StringTable.GetString(3783)}{period.TotalMilliseconds.ToString(format)}{StringTable.GetString(3780)}"
                : $"{StringTable.GetString(3833)}{text}{StringTable.GetString(3783)}{dueTime.TotalMilliseconds.ToString(format)}{StringTable.GetString(3837)}{period.TotalMilliseconds.ToString(format)}{StringTable.GetString(3780)}";
        });
        this.timerName = timerName;
        if (Log.IsDebugEnabled) Log.Debug($"{StringTable.GetString(1772)}{this}{StringTable.GetString(1621)}");

        this.period = period;
        this.useCompensation = useCompensation;
        // The period of -1 ms disables periodic firing, so only OnTimerTick schedules later ticks.
        timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        Disposable.Create(delegate
        {
            if (Log.IsDebugEnabled) Log.Debug($"{StringTable.GetString(3696)}{this}{StringTable.GetString(3644)}");
            lock (gate)
            {
                if (Log.IsDebugEnabled) Log.Debug($"{StringTable.GetString(3696)}{this}{StringTable.GetString(3450)}{timer}");

                // Disposal may run more than once or after a tick has already seen the timer
                // cleared, so a null timer is left alone.
                if (timer is null) return;

                timer.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void OnTimerTick(object _)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
                Log.Debug($"{StringTable.GetString(1412)}{this}{StringTable.GetString(1466)}");
            var syncRoot = gate;
            var lockTaken = false;
            try
            {
                Monitor.Enter(syncRoot, ref lockTaken);
                // A tick already queued when disposal happened finds the field null and exits
                // without notifying.
                if (timer is null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"{StringTable.GetString(1412)}{this}{StringTable.GetString(1373)}");

                    return;
                }

                if (Log.IsDebugEnabled)
                    Log.Debug($"{StringTable.GetString(1412)}{this}{StringTable.GetString(1222)}");

                // Stopping the timer before notifying keeps a slow observer from letting the next
                // tick start while this one is still running.
                timer.Change(-1, -1);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(syncRoot);
            }

            var timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
                Log.Debug($"{StringTable.GetString(1412)}{this}{StringTable.GetString(1209)}");

            subject.OnNext(tickCounter++);
            if (Log.IsDebugEnabled)
                Log.Debug($"{StringTable.GetString(1412)}{this}{StringTable.GetString(2949)}");

            // Elapsed covers only the OnNext call, which is the time subscribers spent handling
            // the tick.
            elapsed = TimeSpan.FromSeconds((System.Diagnostics.Stopwatch.GetTimestamp() - timestamp) /
                (float)System.Diagnostics.Stopwatch.Frequency);
            syncRoot = gate;
            lockTaken = false;
            try
            {
                Monitor.Enter(syncRoot, ref lockTaken);
                // Disposal that happened while observers ran is seen here, so the timer is not
                // re-armed.
                if (timer is null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"{StringTable.GetString(1412)}{this}{StringTable.GetString(2986)}");

                    return;
                }

                // With compensation, a 100 ms period and a 30 ms handler give a 70 ms delay; a 150
                // ms handler is clamped to 0 ms and the next tick fires at once.
                var val = TimeSpan.FromMilliseconds(useCompensation
                    ? Math.Max(0.0, period.TotalMilliseconds - elapsed.TotalMilliseconds)
                    : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                    Log.Debug($"{StringTable.GetString(1412)}{this}{StringTable.GetString(2875)}{val}");

                // A zero period again makes this a single firing, keeping the manual re-arm cycle.
                timer.Change(val, TimeSpan.Zero);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(syncRoot);
            }
        }
        catch (Exception exception)
        {
            if (Log.IsWarnEnabled) Log.Warn($"{StringTable.GetString(1412)}{this}{StringTable.GetString(2762)}", exception);

            // An exception from an observer lands here after the timer was stopped and before it
            // was re-armed, so ticking ends and the subject is terminated with the error.
            subject.OnError(exception);
        }
        finally
        {
            if (Log.IsDebugEnabled)
                Log.Debug($"{StringTable.GetString(1412)}{this}{StringTable.GetString(2696)}{elapsed.TotalMilliseconds.ToString(StringTable.GetString(2570))}{StringTable.GetString(2575)}");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each subscriber's notifications pass through the same gate, so they never run at the
        // same time as disposal or the timer changes.
        return System.Reactive.Linq.Observable.Synchronize(subject, gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder resultBuilder)
    {
        base.FormatToString(resultBuilder);
        resultBuilder.Append(description.Value);
    }
}
