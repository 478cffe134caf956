/*
 * Emits a rising counter (0, 1, 2, ...) from a one-shot threading Timer that is re-armed after
 * each tick, so callbacks never overlap. Each callback stops the timer, pushes the tick to
 * subscribers, then schedules the next firing. With countExecutionTime, the next delay is the
 * period minus the time the subscribers took. One lock guards the timer and also serializes
 * delivery to subscribers. Disposal nulls the timer under that lock, so a callback already in
 * flight exits.
 */
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class PeriodicTickObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly Logging.IFluentLog Log = typeof(PeriodicTickObservable).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool countExecutionTime;
    /// <summary>
    /// This is the next value to emit; it is only changed inside Execute, which runs one at a time
    /// because the timer is stopped before each push.
    /// </summary>
    private long tick;
    private readonly ISubject<long> executorSubject = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> toString;
    private Timer timer;

    public PeriodicTickObservable(string timerName, TimeSpan dueTime, TimeSpan period, bool countExecutionTime)
    {
        toString = new Lazy<string>(
            () =>
            {
                // The prefix is added only to a non-empty name, so "poll" becomes "nn_poll" and a
                // null or empty name stays as is.
                var result = string.IsNullOrEmpty(timerName) ? timerName : "nn_" + timerName;
                if (dueTime == TimeSpan.Zero)
                {
                    // With a zero dueTime and a 250 ms period, this gives "[nn_poll: 250ms]".
                    return $"[{result}: {period.TotalMilliseconds:F0}ms]";
                }
                return $"[{result}: {dueTime.TotalMilliseconds:F0}ms / {period.TotalMilliseconds:F0}ms]";
            });
        TimerName = timerName;

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Creating new instance of throttle timer");
        }
        this.period = period;
        this.countExecutionTime = countExecutionTime;
        // A period of -1 ms disables repeating, so the first tick fires once after dueTime and
        // Execute re-arms the timer itself.
        timer = new Timer(Execute, null, dueTime, TimeSpan.FromMilliseconds(-1));
        // The lock makes disposal wait for any re-arm step or subscriber delivery in progress, and
        // the null timer makes a later callback return.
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
                    Log.Debug($"[{this}] Disposing timer: {timer}");
                }
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName { get; }

    private void Execute(object state)
    {
        var executionTime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Entered {nameof(Execute)}");
            }

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer is not initialized");
                    }
                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Sending immediate unlimited dueTime");
                }
                // The timer is stopped before pushing, so a slow subscriber cannot cause a second
                // callback to start.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            
            var startedAt = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Pushing tick...");
            }
            executorSubject.OnNext(tick++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Pushing complete");
            }
            // Stopwatch ticks are converted to seconds by dividing by Frequency.
            executionTime = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startedAt) / (double) Stopwatch.Frequency);
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer is not initialized");
                    }
                    return;
                }

                // For example, with a 1000 ms period and subscribers taking 300 ms, the next tick
                // comes in 700 ms; if they took 1500 ms, the delay is clamped to 0 and the tick
                // fires at once.
                var actualPeriod = TimeSpan.FromMilliseconds(countExecutionTime
                    ? Math.Max(0, period.TotalMilliseconds - executionTime.TotalMilliseconds)
                    : period.TotalMilliseconds);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Sending new period {actualPeriod}");
                }
                // A zero period again means a single firing, and the next Execute re-arms the
                // timer.
                timer.Change(actualPeriod, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Exception in timer", ex);
            }
            // An exception thrown by a subscriber leaves the timer stopped, so the sequence ends
            // with this error.
            executorSubject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Leaving callback of {executionTime.TotalMilliseconds:F0}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> subscriber)
    {
        // Delivery uses the same gate as disposal and re-arming, so those steps wait for it.
        return executorSubject.Synchronize(gate).Subscribe(subscriber);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(toString.Value);
    }
}
