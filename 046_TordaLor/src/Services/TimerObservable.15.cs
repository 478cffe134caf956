/*
 * Emits an increasing tick count, starting at zero, from a one-shot System.Threading.Timer that
 * the callback re-arms after each emission, so ticks never overlap. The callback stops the timer
 * under gate, pushes the tick, measures how long subscribers took, then schedules the next run
 * either a full period later or a period shortened by that time. Disposal nulls the timer under
 * the same gate, both callback sections check for that before touching it, and Subscribe delivers
 * through that lock too.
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

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
    private readonly TimeSpan period;
    private readonly bool adjustForExecutionTime;
    private readonly ISubject<long> ticks = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> description;
    private long tickIndex;
    private Timer timer;
    private readonly string timerName;

    public TimerObservable(string timerName, TimeSpan dueTime, TimeSpan period, bool adjustForExecutionTime)
    {
        this.timerName = timerName;
        // Captures constructor parameters rather than fields, so the Debug message below, which
        // formats this before period is assigned, still sees the right values. A null or empty
        // name is used as is, and a zero dueTime shows only the period, labelled TIMEOUT.
        description = new Lazy<string>(
            () =>
            {
                var name = string.IsNullOrEmpty(timerName) ? timerName : "NAMED " + timerName;
                return dueTime == TimeSpan.Zero
                    ? $"TIMER {name}, " +
                      $"TIMEOUT {period.TotalMilliseconds} ms"
                    : $"TIMER {name}, " +
                      $"TIMEOUT {dueTime.TotalMilliseconds} ms, " +
                      $"PERIOD {period.TotalMilliseconds} ms";
            }
        );

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Preparing timer");
        }

        this.period = period;
        this.adjustForExecutionTime = adjustForExecutionTime;
        Disposable.Create(
                () =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Disposing timer");
                    }

                    lock (gate)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[{this}] Disposing internal timer <{timer}>");
                        }

                        var current = timer;
                        if (current == null)
                        {
                            return;
                        }

                        current.Dispose();
                        timer = null;
                    }
                }
            )
            .AddTo(Anchors);
        // An infinite period makes the timer fire once at dueTime, and HandleTimerCallback
        // schedules every later firing.
        timer = new Timer(HandleTimerCallback, null, dueTime, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => timerName;

    private void HandleTimerCallback(object state)
    {
        var elapsed = TimeSpan.Zero;
        long startTimestamp;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Triggered timer");
            }

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer is disposed, bailing out");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Setting timegen callback timeout to infinity");
                }

                // Pausing the timer before notifying keeps a slow subscriber from triggering a
                // second, overlapping callback.
                timer.Change(-1, -1);
            }

            startTimestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Trigger next timegen");
            }

            ticks.OnNext(tickIndex++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Trigger next timegen completed");
            }

            elapsed = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startTimestamp) / Stopwatch.Frequency);
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer is disposed, bailing out");
                    }

                    return;
                }

                // With a period of 1000 ms and a tick that took 300 ms, the adjusted delay is 700
                // ms, and a 1200 ms tick clamps to 0 and fires at once. Unadjusted, the delay is
                // always 1000 ms after the handler ends, so ticks drift later.
                var nextDelay = TimeSpan.FromMilliseconds(adjustForExecutionTime ? Math.Max(0, period.TotalMilliseconds - elapsed.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Setting next callback to {nextDelay}");
                }

                // A zero period makes this another single firing.
                timer.Change(nextDelay, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Unexpected exception in timer, it won't be restarted", ex);
            }

            ticks.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Next timegen in {elapsed.TotalMilliseconds:F3} ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize takes gate around each notification, so disposal, which also locks gate,
        // waits for a tick that is being delivered to finish.
        return ticks.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(description.Value);
    }
}
