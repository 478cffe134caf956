/*
 * Publishes a tick count, starting at 0, to Rx subscribers from a one-shot System.Threading.Timer
 * that is rearmed after every tick instead of running periodically. Each callback stops the timer,
 * pushes the next value, measures how long subscribers took and then rearms the timer, optionally
 * shortening the next wait by that time. The syncRoot lock is shared by the callback, by disposal
 * through Anchors and by subscriber notification. Disposal nulls the timer, so a callback already
 * in flight sees null and does not rearm it.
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

internal sealed class TickTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickTimer).PrepareLogger();
    
    private readonly TimeSpan nextInterval;
    private readonly bool subtractTickExecutionTimeFromNextInterval;
    private readonly ISubject<long> sourceTimePoints = new Subject<long>();
    private readonly object syncRoot = new();
    private readonly Lazy<string> ParamsStringSource;

    private long tick;
    private Timer timer;
    private readonly string timerName;

    public TickTimer(
        string timerName,
        TimeSpan dueTime,
        TimeSpan nextInterval,
        bool subtractTickExecutionTimeFromNextInterval)
    {
        var name = timerName;
        // Registered with Anchors so that disposing the object stops the timer; the callback
        // checks the nulled field under the same lock before stopping or rearming.
        Disposable.Create(() =>
            {
                lock (syncRoot)
                {
                    var localTimer = timer;
                    if (localTimer is null)
                    {
                        return;
                    }

                    localTimer.Dispose();
                    timer = null;
                }
            })
            .AddTo(Anchors);
        this.timerName = timerName;
        ParamsStringSource = new Lazy<string>(() =>
        {
            var nameString = string.IsNullOrEmpty(name) ? name : $" [{name}]";
            if (dueTime == TimeSpan.Zero)
            {
                return $"Timer{nameString} (interval: {nextInterval.TotalMilliseconds:N0})";
            }

            return $"Timer{nameString} (delay: {dueTime.TotalMilliseconds:N0}, interval: {nextInterval.TotalMilliseconds:N0})";
        });

        this.nextInterval = nextInterval;
        this.subtractTickExecutionTimeFromNextInterval = subtractTickExecutionTimeFromNextInterval;
        // A period of -1 ms disables periodic firing, so only dueTime triggers the first tick.
        timer = new Timer(OnTimerTick, default, dueTime, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => timerName;

    private void OnTimerTick(object state)
    {
        var elapsed = TimeSpan.Zero;
        
        try
        {
            lock (syncRoot)
            {
                if (timer is null)
                {
                    return;
                }
                
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            var sw = Stopwatch.GetTimestamp();
            sourceTimePoints.OnNext(tick++);
            elapsed = TimeSpan.FromSeconds(1.0f * (Stopwatch.GetTimestamp() - sw) / Stopwatch.Frequency);

            lock (syncRoot)
            {
                if (timer is null)
                {
                    return;
                }
                
                // With a 100 ms interval and 30 ms spent in subscribers, the timer rearms after 70
                // ms; 150 ms spent gives Max(0, -50) = 0, so the next tick fires at once. A zero
                // period keeps the timer one-shot.
                var timerInterval = TimeSpan.FromMilliseconds(subtractTickExecutionTimeFromNextInterval ? Math.Max(0, nextInterval.TotalMilliseconds - elapsed.TotalMilliseconds) : nextInterval.TotalMilliseconds);
                timer.Change(timerInterval, TimeSpan.Zero);
            }
        }
        catch (Exception e)
        {
            // The timer was stopped and is never rearmed on this path, so ticking ends and
            // subscribers receive OnError.
            sourceTimePoints.OnError(e);
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return sourceTimePoints.Synchronize(syncRoot).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder toStringBuilder)
    {
        base.FormatToString(toStringBuilder);
        toStringBuilder.Append(ParamsStringSource.Value);
    }
}
