/*
 * Emits an increasing count (0, 1, 2, …) from a one-shot System.Threading.Timer that is re-armed
 * after each emission, so ticks never overlap. The first tick fires after dueTime, and later ones
 * wait delay, optionally shortened by how long subscribers took. One sync object guards the timer
 * reference and its re-arming and, through Synchronize, every observer call. A cleanup registered
 * on Anchors disposes and clears the timer, so a tick in flight stops before re-arming.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using DynamicData;
using DynamicData.Kernel;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TickObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickObservable).PrepareLogger();

    private readonly TimeSpan delay;
    private readonly bool countExecutionTime;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object sync = new();
    private readonly Lazy<string> friendlyStr;
    private long counter;
    private Timer timer;
    private readonly string timerName;

    public TickObservable(string timerName, TimeSpan dueTime, TimeSpan delay, bool countExecutionTime)
    {
        // This is built before the first debug log below, which formats this and so reads
        // friendlyStr. A null or empty name is kept as is instead of getting the Timer prefix.
        friendlyStr = new Lazy<string>(() =>
        {
            var name = string.IsNullOrEmpty(timerName) ? timerName : "Timer " + timerName;
            return dueTime == TimeSpan.Zero
                ? $"[{name}] (delay interval {delay.TotalMilliseconds:F0}ms)"
                : $"[{name}] (due time {dueTime.TotalMilliseconds:F0}ms, delay interval {delay.TotalMilliseconds:F0}ms)";
        });
        this.timerName = timerName;

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Creating timer instance {this}");
        }
            
        this.delay = delay;
         
        // A period of -1 ms is Timeout.Infinite, so the timer fires once after dueTime and
        // OnTimerTick re-arms it by hand.
        timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1));
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Disposing underlying timer instance of timer {this}");
            }
            lock (sync)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Disposing underlying timer instance of timer {this}, timer: {timer}");
                }
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
        this.countExecutionTime = countExecutionTime;
    }

    public string TimerName => timerName;

    private void OnTimerTick(object state)
    {
        var executionTime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Time tick event start {this}");
            }
            lock (sync)
            {
                // A null timer means the cleanup already ran, so the tick exits without emitting.
                if (timer == default(Timer))
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Exit OnTimerTick on {this} - internal timer is disposed");
                    }
                    return;
                }
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Stopping timer {this}");
                }
                // Parks the timer while subscribers run, so a slow OnNext cannot overlap the next
                // tick.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Emitting value on {this}");
            }
            // This emits outside the explicit lock. counter is read and then incremented, so the
            // first value is 0.
            subject.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Emitting value on {this} - completed");
            }

            executionTime = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - timestamp) / Stopwatch.Frequency);

            lock (sync)
            {
                if (timer == default(Timer))
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Exit OnTimerTick on {this} before setting - internal timer is disposed");
                    }
                    return;
                }
                // Example: with delay 1000 ms, a 300 ms emission gives a 700 ms wait when
                // countExecutionTime is set, and a 1200 ms emission is clamped to 0. Without that
                // flag the wait is always the full 1000 ms.
                var period = TimeSpan.FromMilliseconds(countExecutionTime ? Math.Max(0, delay.TotalMilliseconds - executionTime.TotalMilliseconds) : delay.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Restarting timer {this} with period {period}");
                }
                // A zero period makes this another single firing rather than a repeating timer.
                timer.Change(period, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"Timer tick event on {this} - unhandled exception", ex);
            }
            // An exception thrown before re-arming is forwarded as OnError and leaves the timer
            // stopped.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Time tick event end {this}, execution time {executionTime.TotalMilliseconds:F0}ms");
            }
        }
    }

    /// <summary>
    /// Each subscription wraps its observer calls in the same sync lock used by disposal and
    /// re-arming.
    /// </summary>
    public IDisposable Subscribe(IObserver<long> observer) => subject.Synchronize(sync).Subscribe(observer);

    protected override void FormatToString(ToStringBuilder toStringBuilder)
    {
        base.FormatToString(toStringBuilder);
        toStringBuilder.Append(friendlyStr.Value);
    }
}
