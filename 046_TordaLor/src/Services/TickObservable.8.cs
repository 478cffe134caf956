/*
 * Publishes an increasing tick counter, starting at 0, from a one-shot timer that is re-armed
 * after each tick rather than firing on a fixed period, so ticks never overlap. Each tick disables
 * the timer under the lock, pushes the counter to subscribers, then sets the next due time,
 * optionally minus the time subscribers took. Disposal nulls the timer under the same lock, and
 * the handler checks for null both before and after pushing, so a tick racing with disposal stops
 * without re-arming.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TickObservable
    : DisposableReactiveObject,
        IObservable<long>

    {
    private static readonly IFluentLog Log = typeof(TickObservable).PrepareLogger();
    private readonly TimeSpan period;
    private readonly bool compensateExecutionTime;
    private readonly ISubject<long> ticks = new Subject<long>();
    /// <summary>
    /// Shared lock guarding the timer field and, through Synchronize in Subscribe, every delivery
    /// to observers.
    /// </summary>
    private readonly object gate = new();
    private readonly Lazy<string> description;

    private long tickIndex;
    private Timer timer;
    private readonly string timerName;

    public TickObservable(
        string name,
        TimeSpan dueTime,
        TimeSpan period,
        bool compensateExecutionTime)
    {
        description = new Lazy<string>(() =>
            (string.IsNullOrEmpty(name) ? name : $"Name: {name}") + 
            (dueTime == TimeSpan.Zero ? $", interval: {period.TotalMilliseconds}ms" : $", dueTime: {dueTime.TotalMilliseconds}, period: {period.TotalMilliseconds}"));
        
        timerName = name;
        if (Log.IsDebugEnabled)
            Log.Debug($"Starting {this}");

        this.period = period;
        // An infinite period makes the timer fire once after dueTime; HandleTimerTick schedules
        // every later tick.
        timer = new Timer(HandleTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        this.compensateExecutionTime = compensateExecutionTime;
        Disposable.Create(() =>
        {
            lock (gate)
            {
                if (Log.IsDebugEnabled)
                    Log.Debug($"Stopping {this}, timer: {timer}");
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void HandleTimerTick(object state)
    {
        var elapsed = TimeSpan.Zero;

        try
        {
            if (Log.IsDebugEnabled)
                Log.Debug($"[{this}] acquired lock");

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug($"[{this}] Timer is NULL, aborting");
                    return;
                }

                if (Log.IsDebugEnabled)
                    Log.Debug($"[{this}] Ticking, setting next instance to infinity in advance");

                // Disabling the timer before pushing means a slow subscriber cannot cause a second
                // callback to run concurrently.
                timer.Change(-1, -1);
            }

            var startedAt = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
                Log.Debug($"[{this}] pushing the message");

            // Called outside the handler's own lock, but Synchronize in Subscribe still takes the
            // gate for each observer call.
            ticks.OnNext(tickIndex++);

            if (Log.IsDebugEnabled)
                Log.Debug($"[{this}] tick message pushed");

            elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startedAt)/(float)Stopwatch.Frequency);
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug($"[{this}] Timer is NULL, aborting");
                    return;
                }

                // With compensation, period 100ms and 30ms spent in subscribers give a 70ms wait;
                // 150ms spent gives 0, so the next tick fires at once.
                var nextInterval = TimeSpan.FromMilliseconds(compensateExecutionTime
                    ? Math.Max(0.0, period.TotalMilliseconds - elapsed.TotalMilliseconds)
                    : period.TotalMilliseconds);

                if (Log.IsDebugEnabled)
                    Log.Debug($"[{this}] Setting new timer interval :{nextInterval}");

                // A zero period keeps the timer one-shot, so the next tick comes back through this
                // handler.
                timer.Change(nextInterval, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
                Log.Warn($"[{this}] unhandled exception in timer tick handler", ex);
            // An exception is reported to subscribers as OnError, and because the timer was
            // disabled and is not re-armed, ticking stops.
            ticks.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
                Log.Debug($"[{this}] tick interval: {elapsed.TotalMilliseconds:F0}ms. released lock");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Observer calls run while holding gate, so they are serialized with disposal and with the
        // timer re-arming.
        return ticks.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(description.Value);
    }
}
