/*
 * Emits an increasing tick counter to subscribers on a self-rearming one-shot
 * System.Threading.Timer. The first tick fires after startTimeout. Each callback disarms the timer
 * under the gate lock, publishes the next index, then rearms it for the next period, so ticks
 * never overlap. Disposal nulls the timer under the same lock, which makes any later callback
 * return early. Subscriptions are synchronized on that gate too.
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

internal sealed class PeriodicTickSource : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(PeriodicTickSource).PrepareLogger();
    private readonly TimeSpan period;
    private readonly bool restartOnExpire;
    private readonly ISubject<long> ticks;
    /// <summary>
    /// One lock shared by the timer callback, disposal and observer delivery through Synchronize.
    /// </summary>
    private readonly object gate;
    private readonly Lazy<string> description;

    private readonly string timerName;

    private long tickIndex;
    private Timer timer;

    public PeriodicTickSource(string name, TimeSpan startTimeout, TimeSpan watchdogPeriod, bool restartOnExpire)
    {
        ticks = new Subject<long>();
        gate = new object();

        timerName = name;
        description = new Lazy<string>(() =>
        {
            // An empty or null name is kept as is, and any other name gets the "No." prefix.
            var displayName = string.IsNullOrEmpty(name) ? name : $"No.{name}";
            var durationFormat = ResourceStrings.GetString(21119);
            return startTimeout == TimeSpan.Zero
                ? $"Timer {displayName} {watchdogPeriod.TotalMilliseconds.ToString(durationFormat)}"
                : $"Timer {displayName} {startTimeout.TotalMilliseconds.ToString(durationFormat)} {watchdogPeriod.TotalMilliseconds.ToString(durationFormat)}";
        });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Creating {this}");
        }
        period = watchdogPeriod;
        this.restartOnExpire = restartOnExpire;
        // A period of -1 ms makes the timer one-shot, and rearming is done by hand in the
        // callback.
        timer = new Timer(HandleTimerCallback, null, startTimeout, TimeSpan.FromMilliseconds(-1));
        // Registered on Anchors so that disposing the instance stops the timer. Setting timer to
        // null is the signal the callback checks.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Disposing {this}");
            }

            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Disposing {this}: {timer}");
                }

                var existingTimer = timer;
                if (existingTimer == null)
                {
                    return;
                }

                existingTimer.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void HandleTimerCallback(object state)
    {
        var takeTime = TimeSpan.Zero;
        long timestamp;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Timer {this} expired");
            }
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Instance {this} was disposed, skipping");
                    }
                    return;
                }
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Temporary disabling timer {this}");
                }
                // The timer is disarmed before publishing, so a slow subscriber cannot cause a
                // second callback to run concurrently.
                timer.Change(-1, -1);
            }
            timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Firing {this}");
            }
            // Indexes start at 0 and advance by one per successful callback.
            ticks.OnNext(tickIndex++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Timer processing completed ({this})");
            }
            takeTime = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - timestamp) / ((float)Stopwatch.Frequency));

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Instance {this} was disposed, skipping");
                    }
                    return;
                }
                // With a 1000 ms period and a 300 ms handler, restartOnExpire rearms in 700 ms,
                // and otherwise in 1000 ms. If the handler takes 1200 ms, the value clamps to 0
                // and the timer fires immediately.
                var timeout = TimeSpan.FromMilliseconds(
                    restartOnExpire ? Math.Max(0, period.TotalMilliseconds - takeTime.TotalMilliseconds) : period.TotalMilliseconds
                );
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Restoring watchdog {this} with timeout {timeout}");
                }
                // A zero period keeps the timer one-shot again.
                timer.Change(timeout, TimeSpan.Zero);
            }
        }
        catch (Exception e)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"Error in {this} while processing tick", e);
            }
            // The timer was disarmed before the failure and is never rearmed here, so ticking
            // stops after an error.
            ticks.OnError(e);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Timer processing completed ({this}), time taken: {takeTime.TotalMilliseconds:F1}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize locks on gate around observer calls, so disposal waits for a delivery in
        // progress.
        return ticks.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder stringBuilder)
    {
        base.FormatToString(stringBuilder);
        stringBuilder.Append(description.Value);
    }
}
