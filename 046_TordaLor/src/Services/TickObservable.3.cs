/*
 * Emits an increasing counter through a subject, driven by a one-shot threading timer that is
 * rearmed after each tick, so ticks from this timer never overlap. Each callback stops the timer,
 * pushes the next counter value to subscribers and measures how long they took. It then schedules
 * the next tick after either the full interval or the interval minus that duration. A lock on
 * syncRoot guards the timer against disposal, which nulls it, and also serializes subscriber
 * notifications.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TickObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickObservable).PrepareLogger();

    private readonly TimeSpan interval;
    private readonly bool adjustDueTimeRelativeToTaskDuration;
    private readonly ISubject<long> observable = new Subject<long>();
    private readonly object syncRoot = new();
    private readonly Lazy<string> stringRepresentation;
    private long counter;
    private Timer timer;
    private readonly string timerName;

    public TickObservable(string timerName, TimeSpan dueTime, TimeSpan interval, bool adjustDueTimeRelativeToTaskDuration)
    {
        this.interval = interval;
        this.adjustDueTimeRelativeToTaskDuration = adjustDueTimeRelativeToTaskDuration;
        this.timerName = timerName;
        Disposable.Create(() =>
        {
            lock (syncRoot)
            {
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
        stringRepresentation = new Lazy<string>(() =>
        {
            var name = string.IsNullOrEmpty(timerName) ? timerName : "Unnamed" + timerName;
            if (dueTime == TimeSpan.Zero)
            {
                return $"{name} {interval.TotalMilliseconds.ToString("F0")}ms";
            }
            return $"{name} {dueTime.TotalMilliseconds.ToString("F0")}ms => {interval.TotalMilliseconds.ToString("F0")}ms";
        });

        // A period of -1 ms makes the timer fire only once; OnTimerElapsed rearms it.
        timer = new Timer(OnTimerElapsed, null, dueTime, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => timerName;

    private void OnTimerElapsed(object state)
    {

        var duration = TimeSpan.Zero;
        try
        {
            lock (syncRoot)
            {
                if (timer == null)
                {
                    return;
                }
                
                // Stopping the timer before notifying keeps a slow subscriber from running into
                // the next callback.
                timer.Change(-1, -1);
            }

            var startStamp = Stopwatch.GetTimestamp();
            observable.OnNext(counter++);
            duration = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startStamp) / Stopwatch.Frequency);

            lock (syncRoot)
            {
                // Disposal may have nulled the timer while subscribers ran, so it is checked again
                // before rearming.
                if (timer == null)
                {
                    return;
                }

                // Example: with a 1000 ms interval and a 300 ms tick, adjusting gives a 700 ms
                // wait; a 1200 ms tick clamps to 0 and fires at once.
                var timerDue = adjustDueTimeRelativeToTaskDuration ? Math.Max(0d, interval.TotalMilliseconds - duration.TotalMilliseconds) : interval.TotalMilliseconds;
                timer.Change(TimeSpan.FromMilliseconds(timerDue), TimeSpan.Zero);
            }

        }
        catch (Exception ex)
        {
            // An exception from a subscriber or from Change ends the subject with an error, and
            // the timer is not rearmed.
            observable.OnError(ex);
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return observable.Synchronize(syncRoot).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder sb)
    {
        base.FormatToString(sb);
        sb.Append(stringRepresentation.Value);
    }
}
