/*
 * Emits an increasing tick number at a fixed period using a one-shot timer that the callback
 * disarms, publishes through, and then re-arms. Construction arms the first tick after dueTime.
 * Disposal through Anchors nulls the timer under the same lock that OnTimer and every subscriber
 * take, so a tick in progress finishes its notification and then does not re-arm. Subscribers
 * receive ticks serially, and an exception during a tick ends the stream with OnError.
 */
using System.Diagnostics;
using System.Reactive;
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
    private readonly bool scheduleBasedOnWorkTime;
    private readonly ISubject<long> subject = new Subject<long>();
    /// <summary>
    /// Shared by timer access and by subscriber notifications through Synchronize, so disposal
    /// cannot race a re-arm.
    /// </summary>
    private readonly object sync = new();
    private readonly Lazy<string> debugString;
    /// <summary>
    /// Tick counter: the first value published is 0, then 1, 2 and so on.
    /// </summary>
    private long sequenceId;
    private Timer timer;
    private readonly string timerName;
    public TimerObservable(string timerName, TimeSpan dueTime, TimeSpan period, bool scheduleBasedOnWorkTime)
    {
        this.timerName = timerName;
        this.period = period;
        this.scheduleBasedOnWorkTime = scheduleBasedOnWorkTime;
        // Built lazily for ToString. A zero dueTime is left out, and the name segment is added
        // only when timerName is non-empty.
        debugString = new Lazy<string>(() => @$"{(string.IsNullOrEmpty(timerName) ? timerName : @$" Name: {timerName}")}{(dueTime == TimeSpan.Zero ? "" : $" dueTime: {dueTime.TotalMilliseconds}(ms)")} period: {period.TotalMilliseconds}(ms)");
        
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[LtLifecycle][{this}] New '{timerName}' interval: {period.TotalMilliseconds} ms");
        }
        
        lock (sync)
        {
            // The infinite period makes this timer one-shot, and OnTimer schedules each later tick
            // itself.
            timer = new Timer(OnTimer, null, dueTime, TimeSpan.FromMilliseconds(-1));
        }
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[LtLifecycle][{this}] Disposing timer...");
            }
            lock (sync)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[LtLifecycle][{this}] Disposing timer: {timer}");
                }
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void OnTimer(object state)
    {
        var sw = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[LtOnTimer][{this}] OnTimer...");
            }
            
            lock (sync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[LtOnTimer][{this}] OnTimer, timer was disposed, cancelling...");
                    }
                    return;
                }
                
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[LtOnTimer][{this}] OnTimer, stopping inner timer...");
                }
                // Disarmed before publishing so a slow subscriber cannot cause overlapping
                // callbacks.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            
            var stamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[LtOnTimer][{this}] OnTimer, publishing notification...");
            }
            subject.OnNext(sequenceId++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[LtOnTimer][{this}] OnTimer, notification published");
            }
            // Elapsed stopwatch ticks divided by Stopwatch.Frequency give the seconds spent in
            // subscribers.
            sw = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - stamp) / Stopwatch.Frequency);
            
            lock (sync)
            {
                // Checked again because disposal may have happened while subscribers ran.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[LtOnTimer][{this}] OnTimer, timer was disposed, cancelling...");
                    }
                    return;
                }
                // With work-time scheduling, a 1000 ms period and 300 ms of work give 700 ms; 1200
                // ms of work clamps to 0, so the next tick fires at once.
                var nextTickTimer = TimeSpan.FromMilliseconds(scheduleBasedOnWorkTime
                    ? Math.Max(0, period.TotalMilliseconds - sw.TotalMilliseconds)
                    : period.TotalMilliseconds);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[LtOnTimer][{this}] OnTimer, starting inner timer to fire next event in {nextTickTimer}");
                }
                // A zero period keeps the timer one-shot.
                timer.Change(nextTickTimer, TimeSpan.Zero); 
            }
        }
        catch (Exception e)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[LtOnTimer][{this}] Error in LapTimer", e);
            }
            // The timer is not re-armed on this path, and the subject's stream ends here.
            subject.OnError(e);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[LtOnTimer][{this}] OnTimer finished in {sw.TotalMilliseconds:0.00}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Observers are called while holding sync.
        return subject.Synchronize(sync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(debugString.Value);
    }
}
