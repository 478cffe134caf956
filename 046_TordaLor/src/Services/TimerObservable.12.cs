/*
 * Emits an increasing tick counter to subscribers from a System.Threading.Timer that fires once
 * and is re-armed after each tick, so ticks never overlap. Each callback pauses the timer under a
 * lock, pushes the counter through the subject, measures how long subscribers took, then
 * reschedules for the full period or for the period minus that time. Disposal through Anchors
 * nulls the timer under the same lock, and the callback checks for that both before and after
 * emitting. Delivery to subscribers is synchronized on that lock object too.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
    private readonly TimeSpan period;
    private readonly bool shouldSubtractExecutionTime;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object syncObj = new();
    private readonly Lazy<string> toStringValue;
    private long counter;
    private Timer timer;
    private readonly string timerName;
        
    public TimerObservable(string timerName, TimeSpan dueTime, TimeSpan period, bool shouldSubtractExecutionTime)
    {
        this.timerName = timerName;
        toStringValue = new Lazy<string>(() =>
        {
            // An empty or null name stays as it is; otherwise it becomes, for example, "Timer poll
            // [1000ms]" for a zero due time and a 1000 ms period.
            var name = string.IsNullOrEmpty(timerName) ? timerName : "Timer " + timerName;
            return dueTime == TimeSpan.Zero
                ? $"{name} [{period.TotalMilliseconds:F0}ms]"
                : $"{name} [{dueTime.TotalMilliseconds:F0}ms<=>{period.TotalMilliseconds:F0}ms]";
        });
        if (Log.IsDebugEnabled) Log.Debug($"Creating timer for {this}");
        this.period = period;
        this.shouldSubtractExecutionTime = shouldSubtractExecutionTime;
        // A period of -1 ms disables periodic firing, so the timer fires once after dueTime and
        // Handle re-arms it after every tick.
        timer = new Timer(Handle, null, dueTime, TimeSpan.FromMilliseconds(-1));

        // Nulling the timer inside the lock is what the two null checks in Handle look for, so a
        // tick that is in flight stops instead of re-arming a disposed timer.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing timer");
            lock (syncObj)
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing timer instance {timer}");
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void Handle(object state)
    {
        var stopwatch = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Executing timer");
            lock (syncObj)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer was disposed - exiting");
                    return;
                }
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Pausing timer");
                // Pausing before emitting means a tick that runs long cannot trigger another
                // callback while subscribers are still busy.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var tms = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Performing tick operation");
            subject.OnNext(counter++);
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Tick completed");
            // Converts raw Stopwatch ticks to seconds; the float arithmetic limits the precision
            // of the measured duration.
            stopwatch = TimeSpan.FromSeconds(
                1f * (Stopwatch.GetTimestamp() - tms) / Stopwatch.Frequency);

            lock (syncObj)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer was disposed - exiting");
                    return;
                }

                // For a 1000 ms period and a 300 ms tick, the next tick is due in 700 ms; a 1500
                // ms tick clamps to 0, so the next tick fires at once.
                var tickInterval = TimeSpan.FromMilliseconds(
                    shouldSubtractExecutionTime
                        ? Math.Max(0, period.TotalMilliseconds - stopwatch.TotalMilliseconds)
                        : period.TotalMilliseconds);
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Resuming timer (due in {tickInterval})");
                // A zero period again disables periodic firing, so every tick stays a separately
                // scheduled one-shot.
                timer.Change(tickInterval, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled) Log.Warn($"[{this}] Exception occured in timer handling, fallback to exit", ex);
            // After an error the timer is not re-armed and the subject is terminated, so no
            // further ticks reach subscribers.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] respawn timer (delayed by execution time {(stopwatch.TotalMilliseconds):######.00}ms)");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize locks on syncObj while delivering to the observer, so delivery and disposal
        // cannot run at the same time.
        return subject.Synchronize(syncObj).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(toStringValue.Value);
    }
}
