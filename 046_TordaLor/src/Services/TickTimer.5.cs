/*
 * Emits a count of ticks 0, 1, 2… to observers from a one-shot System.Threading.Timer that is
 * re-armed by hand after each tick. The timer first fires after dueTime. ExecuteOnTimer then
 * disables it, pushes the next index to the subject, measures how long that took, and re-arms it
 * for the interval, optionally minus that time. Disposal through Anchors clears executionTimer
 * under gate, and every callback checks for that before touching the timer. Observers receive
 * notifications synchronized on the same gate.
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
    private readonly TimeSpan interval;
    private readonly bool subtractExecutionTime;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> toStringValue;
    private long myIndex;
    private Timer executionTimer;
    private readonly string timerName;

    public string TimerName => timerName;

    public TickTimer(string timerName, TimeSpan dueTime, TimeSpan interval, bool subtractExecutionTime)
    {
        this.timerName = timerName;
        this.interval = interval;
        this.subtractExecutionTime = subtractExecutionTime;

        // The display name is built once, on first use by ToString.
        toStringValue = new Lazy<string>(() => BuildName(timerName, dueTime, interval));

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Created a new timer");
        }

        // A period of -1 ms equals Timeout.Infinite, so the timer fires once and each later tick
        // comes only from the Change call at the end of a callback.
        executionTimer = new Timer(ExecuteOnTimer, null, dueTime, TimeSpan.FromMilliseconds(-1));
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Disposing timer");
            }

            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disposing inner timer: {executionTimer}");
                }

                var timerItem = executionTimer;
                timerItem?.Dispose();
                executionTimer = null;
            }
        }).AddTo(Anchors);
    }

    private static string BuildName(string timerName, TimeSpan dueTime, TimeSpan interval)
    {
        // A non-empty name gets a leading space. For example "Poll" with a zero due time and a 500
        // ms interval gives "Timer Poll (Interval: 500ms)".
        var name = string.IsNullOrEmpty(timerName) ? timerName : " " + timerName;
        return dueTime == TimeSpan.Zero
            ? $"Timer{name} (Interval: {interval.TotalMilliseconds:F0}ms)"
            : $"Timer{name} (Due: {dueTime.TotalMilliseconds:F0}ms, Interval: {interval.TotalMilliseconds:F0}ms)";
    }

    private void ExecuteOnTimer(object state)
    {
        var executionTime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] On Timer");
            }

            lock (gate)
            {
                // Disposal may have run between the timer firing and this lock, so a cleared timer
                // stops the callback.
                if (executionTimer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Trimer No loncer exists");
                    }
                    return;
                }
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Try to disable Timer");
                }
                // The timer is disabled before pushing, so a slow subscriber cannot cause a second
                // callback to fire in the meantime.
                executionTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var executionTicks = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Pushing to subject");
            }

            // myIndex is only advanced here. Callbacks do not overlap because the timer is
            // re-armed only after the push.
            subject.OnNext(myIndex++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] pushed to subject");
            }

            executionTime = TimeSpan.FromSeconds(((float)(Stopwatch.GetTimestamp() - executionTicks) / Stopwatch.Frequency));
            lock (gate)
            {
                if (executionTimer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Trimer No loncer exists");
                    }
                    return;
                }

                // With subtraction, a 1000 ms interval and 300 ms of execution gives a 700 ms
                // wait. 1200 ms of execution clamps to 0, so the next tick fires at once.
                var waitTime = TimeSpan.FromMilliseconds(subtractExecutionTime
                    ? Math.Max(0, interval.TotalMilliseconds - executionTime.TotalMilliseconds)
                    : interval.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] waiting for {waitTime}");
                }
                // A zero period keeps the timer one-shot until the next callback re-arms it.
                executionTimer.Change(waitTime, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Got unexpected exception in the timer thread", ex);
            }
            // Any exception, including one thrown by a subscriber, terminates the sequence. If the
            // throw happens before the Change call, the timer stays disabled.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Execution time: {executionTime.TotalMilliseconds:F1}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Observers are called while holding gate, which serializes their notifications with the
        // timer's own locked sections.
        return subject.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder stb)
    {
        base.FormatToString(stb);
        stb.Append(toStringValue.Value);
    }
}
