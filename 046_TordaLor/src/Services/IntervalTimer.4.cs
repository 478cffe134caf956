/*
 * Turns a one-shot System.Threading.Timer into an observable that emits a running tick count,
 * starting after an initial wait and then once per interval. Each callback suspends the timer
 * under _sync, pushes the next counter value to the subject, measures how long subscribers took,
 * and rearms the timer for a single further shot. Because the timer is only rearmed after a tick
 * finishes, ticks never overlap. Disposal is registered on Anchors and nulls the timer under the
 * same lock, which both halves of the callback check before touching it.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class IntervalTimer : DisposableReactiveObject, IObservable<long>
{
    /// <summary>
    /// Shared by every instance; each Debug call is guarded by IsDebugEnabled so the interpolated
    /// message is only built when debug logging is on.
    /// </summary>
    private static readonly IFluentLog Log = typeof(IntervalTimer).PrepareLogger();
    private readonly TimeSpan period;
    private readonly bool compensatedExecution;
    private readonly ISubject<long> subject = new Subject<long>();
    /// <summary>
    /// Serializes timer access between the callback and disposal, and is also the gate used by
    /// Subscribe to synchronize observer notifications.
    /// </summary>
    private readonly object _sync = new();
    /// <summary>
    /// Built on first use by FormatToString; with name "Poll", zero initial wait and a 500ms
    /// interval it yields "[Poll] [TimeSpan: 500ms]".
    /// </summary>
    private readonly Lazy<string> displayName;

    private long counter;
    private Timer timer;

    public IntervalTimer(string timerName, TimeSpan initialWait, TimeSpan timerInterval, bool compensatedExecution)
    {
        var name = timerName;
        TimerName = name;

        displayName = new Lazy<string>(() =>
        {
            // A null or empty name is used as it stands, without brackets.
            var prefix = string.IsNullOrEmpty(timerName) ? timerName : $"[{timerName}]";
            return initialWait == TimeSpan.Zero
                ? prefix + $" [TimeSpan: {timerInterval.TotalMilliseconds:F0}ms]"
                : prefix + $" [InitialWait: {initialWait.TotalMilliseconds:F0}ms, TimeSpan: {timerInterval.TotalMilliseconds:F0}ms]";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Created new timer {this}");
        }

        // Tying disposal to Anchors stops the timer when the object is disposed; taking _sync
        // means disposal waits for any callback section that holds the lock.
        ObjectExtensions.AddTo(Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TimerBasedObservable] [{this}] Destroying timer");
            }

            lock (_sync)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[TimerBasedObservable] [{this}] Disposing {timer}");
                }

                timer?.Dispose();
                timer = null;
            }
        }), Anchors);

        // Period and mode are set before the timer exists, so the first callback always sees them.
        this.period = timerInterval;
        this.compensatedExecution = compensatedExecution;
        // An infinite period makes this a one-shot timer; later shots are scheduled by Callback
        // itself.
        timer = new Timer(Callback, null, initialWait, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName { get; }

    private void Callback(object _)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TimerBasedObservable] [{this}] Called timer callback");
            }

            lock (_sync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[TimerBasedObservable] [{this}] Timer was disposed");
                    }
                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[TimerBasedObservable] [{this}] Lock acquired, waiting to finish the job and suspend timer");
                }

                // Suspends the timer while subscribers run, so a slow tick cannot trigger a
                // second, overlapping callback.
                timer.Change(-1, -1);
            }

            var tickStart = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TimerBasedObservable] [{this}] Resumed, sending tick");
            }

            // Runs outside the lock; counter needs no lock because only one callback is active at
            // a time.
            subject.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TimerBasedObservable] [{this}] Tick completed");
            }

            // Converts Stopwatch ticks to seconds by dividing by Stopwatch.Frequency.
            elapsed = TimeSpan.FromSeconds(((float)(Stopwatch.GetTimestamp() - tickStart) / Stopwatch.Frequency));

            lock (_sync)
            {
                // Disposal may have happened while subscribers were running; rearming a disposed
                // timer is avoided by returning here.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[TimerBasedObservable] [{this}] Timer was disposed in the meantime");
                    }
                    return;
                }

                // In compensated mode the handler time is subtracted: with a 1000ms period and a
                // 300ms tick the next shot is in 700ms, and a 1500ms tick clamps to 0. Otherwise
                // the full period runs after each tick ends.
                var nextTick = TimeSpan.FromMilliseconds(compensatedExecution ? Math.Max(0.0, period.TotalMilliseconds - elapsed.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[TimerBasedObservable] [{this}] Scheduling next tick in {nextTick}");
                }

                // A zero period again means a single shot.
                timer.Change(nextTick, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[TimerBasedObservable] [{this}] Error occured", ex);
            }

            // An exception skips the rearm, so no more ticks follow, and the error is passed on to
            // subscribers.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TimerBasedObservable] [{this}] Tick callback finished, took {elapsed.TotalMilliseconds:F0}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Delivery to each observer is taken under _sync, so notifications are serialized with
        // disposal.
        return subject.Synchronize(_sync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(displayName.Value);
    }
}
