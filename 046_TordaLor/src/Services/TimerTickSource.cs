/*
 * Publishes the counter 0, 1, 2… to observers from a System.Threading.Timer that is armed for one
 * firing at a time. The constructor arms it with the initial due time. Each Run call disarms it
 * under the gate, publishes the next value, measures how long observers took and re-arms it.
 * Disposal sets the timer to null under the same gate, and Run checks for that before and after
 * publishing, so no tick is scheduled afterwards.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerTickSource : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerTickSource).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool fixedRate;
    private readonly System.Reactive.Subjects.ISubject<long> subject = new System.Reactive.Subjects.Subject<long>();
    /// <summary>
    /// Shared by Run, DisposeTimer and every subscription, so observer callbacks and timer disposal
    /// never run at the same time.
    /// </summary>
    private readonly object gate = new();
    /// <summary>
    /// Built once, because the debug messages format this object many times per tick.
    /// </summary>
    private readonly Lazy<string> toStringValue;
    private long iteration;
    private Timer timer;
    private readonly string timerName;

    public TimerTickSource(string timerName, TimeSpan dueTime, TimeSpan period, bool fixedRate)
    {
        this.timerName = timerName;
        toStringValue = new Lazy<string>(() =>
        {
            var name = string.IsNullOrEmpty(timerName) ? timerName : $"Unnamed {timerName}";
            return dueTime == TimeSpan.Zero
                ? $"{name}, Period: {period.TotalMilliseconds}"
                : $"{name}, Due time: {dueTime.TotalMilliseconds}, Period: {period.TotalMilliseconds}";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Periodic timer created: {this}");
        }

        this.period = period;
        this.fixedRate = fixedRate;
        // A period of -1 ms equals Timeout.Infinite, so the timer fires once and Run decides when
        // the next firing happens.
        timer = new Timer(Run, null, dueTime, TimeSpan.FromMilliseconds(-1));
        // Disposing this object through Anchors also disposes the timer.
        Disposable.Create(DisposeTimer).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void Run(object state)
    {
        var elapsed = TimeSpan.Zero;

        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - invoking timer");
            }

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} - Timer is disposed and won't be restarted");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} - Stopping timer before invocation of OnNext");
                }

                // Disarms the timer so no firing is pending while observers run.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var started = Stopwatch.GetTimestamp();

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - Invoking OnNext");
            }

            // The timer is one-shot until re-armed, so Run calls do not overlap and the counter
            // increases by exactly one per tick.
            subject.OnNext(iteration++);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - OnNext invocation completed");
            }

            elapsed = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - started) / Stopwatch.Frequency);

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} - Timer was disposed, won't restart");
                    }

                    return;
                }

                // With period 1000 ms and observers taking 300 ms, fixed rate waits 700 ms and
                // fixed delay waits 1000 ms. If observers take 1500 ms, fixed rate waits 0 ms and
                // fires immediately.
                var dueTime = TimeSpan.FromMilliseconds(fixedRate ? Math.Max(0, period.TotalMilliseconds - elapsed.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} - Restarting periodic timer, due time: {dueTime}");
                }

                // A zero period again means a single firing, so the cycle continues only through
                // Run.
                timer.Change(dueTime, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{this} - Exception in timer", ex);
            }

            // When the exception happens before the re-arm step, observers get OnError and no
            // further ticks are scheduled.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} -  Execution completed in {elapsed.TotalMilliseconds.ToString("F2")}");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Observer notifications take the gate, so DisposeTimer waits for a tick that is being
        // delivered.
        return subject.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder sb)
    {
        base.FormatToString(sb);
        sb.Append(toStringValue.Value);
    }

    private void DisposeTimer()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Disposing timer: {this}");
        }

        lock (gate)
        {
            var localTimer = timer;
            // A second disposal finds the timer null and does nothing.
            if (localTimer == null)
            {
                return;
            }

            localTimer.Dispose();
            timer = null;
        }
    }
}
