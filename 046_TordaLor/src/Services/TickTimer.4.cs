/*
 * Emits an increasing counter (0, 1, 2, ...) to subscribers from a one-shot System.Threading.Timer
 * that is re-armed after each emission. The lock on gate guards the timer reference, wraps
 * observer notifications and is taken by disposal. Disposal nulls the timer under the lock, so a
 * callback already running sees null and stops without rescheduling. The gap between ticks can be
 * shortened by how long observers took.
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
    private readonly TimeSpan executionDelay;
    private readonly bool reduceDelayByExecutionTime;

    /// <summary>
    /// Observers are fed through this subject; Subscribe wraps it so notifications run under gate.
    /// </summary>
    private readonly ISubject<long> timeProvider = new Subject<long>();
    private readonly object gate = new object();
    private readonly Lazy<string> fancyName;

    private static readonly IFluentLog Log = typeof(TickTimer).PrepareLogger();
    /// <summary>
    /// Tick counter; only WorkCallback increments it, and the timer is paused while it runs, so
    /// increments do not overlap.
    /// </summary>
    private long state;

    private Timer timer;

    public TickTimer(string name, TimeSpan dueTime, TimeSpan executionDelay, bool reduceDelayByExecutionTime)
    {
        TimerName = name;

        fancyName = new Lazy<string>(delegate
        {
            // Format strings for the name used in every log line; computed lazily on first
            // ToString.
            var outputName = string.IsNullOrEmpty(name) ? name : "Timer " + name;
            if (dueTime == TimeSpan.Zero)
            {
                return $"[{outputName} - {executionDelay.TotalMilliseconds:F1}ms]";
            }

            return $"[{outputName} - {dueTime.TotalMilliseconds:F1}ms; {executionDelay.TotalMilliseconds:F1}ms]";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Initializing");
        }

        this.executionDelay = executionDelay;
        this.reduceDelayByExecutionTime = reduceDelayByExecutionTime;
        // A period of -1 ms makes the timer fire once after dueTime; WorkCallback re-arms it each
        // time.
        timer = new Timer(WorkCallback, state: null, dueTime, TimeSpan.FromMilliseconds(-1));
        // Registered in Anchors so disposing the TickTimer releases the timer under gate.
        Disposable.Create(delegate
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Disposing, acquiring lock");
            }

            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Release timer: {timer}");
                }

                using var _ = timer;
                // Nulling the field under gate is what WorkCallback checks to stop after disposal.
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName { get; }

    private void WorkCallback(object state)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Received a wakeup event");
            }

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] TIMER IS DISPOSED");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Loop is busy, disabling any future delayed invocations");
                }

                // Pauses the timer so a slow observer cannot cause overlapping callbacks.
                timer.Change(-1, Timeout.Infinite);
            }

            var start = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Emitting event to observers");
            }

            // Runs outside this method's lock, but the Synchronize(gate) wrapper on subscriptions
            // still takes gate while observers run.
            timeProvider.OnNext(this.state++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Event callback execution done");
            }

            // Converts Stopwatch ticks to seconds via Frequency to measure observer time.
            elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - start) / (float)Stopwatch.Frequency);
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] TIMER IS DISPOSED");
                    }

                    return;
                }

                // With reduction on, e.g. delay 100 ms and observers took 30 ms gives 70 ms; if
                // they took 150 ms, Math.Max clamps to 0 and the next tick fires at once.
                var delay = TimeSpan.FromMilliseconds(reduceDelayByExecutionTime ? Math.Max(0, executionDelay.TotalMilliseconds - elapsed.TotalMilliseconds) : executionDelay.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Scheduling next delayed event in {delay}");
                }

                // Period zero makes this another single shot, keeping one pending callback at a
                // time.
                timer.Change(delay, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Timer callback failed, notifying observers about the error", ex);
            }

            // Errors go to observers, which ends the subject; the timer is not re-armed after a
            // failure.
            timeProvider.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Work callback elapsed: {elapsed.TotalMilliseconds:F1}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Sharing gate with the callback and disposal serializes notifications with timer release.
        return timeProvider.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(fancyName.Value);
    }
}
