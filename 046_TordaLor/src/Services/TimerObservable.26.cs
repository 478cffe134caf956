/*
 * Turns a one-shot System.Threading.Timer into an observable stream of tick counts 0, 1, 2 and so
 * on. Each callback stops the timer, emits the counter, then re-arms the timer itself, so a slow
 * subscriber delays the next tick instead of overlapping with it. The gate lock guards the timer
 * reference across callbacks and disposal, and it also serializes delivery to subscribers.
 * Disposing through Anchors nulls the timer, and callbacks check for this before touching it
 * again.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool compensateForExecutionTime;
    private readonly System.Reactive.Subjects.ISubject<long> subject;
    private readonly object gate;
    /// <summary>
    /// Built once on first use, because every debug log line formats this object through ToString.
    /// </summary>
    private readonly Lazy<string> description;
    private long counter;
    private System.Threading.Timer timer;

    public TimerObservable(string aimTimerName, TimeSpan startTimeout, TimeSpan timerTimeout, bool compensateForExecutionTime)
    {
        subject = new System.Reactive.Subjects.Subject<long>();
        gate = new object();
        TimerName = aimTimerName;
        description = new Lazy<string>(() =>
        {
            var namePart = string.IsNullOrEmpty(TimerName) ? TimerName : $"{TimerName}";
            return startTimeout == TimeSpan.Zero
                ? $"{namePart}, Timer: {timerTimeout.TotalMilliseconds:F0} ms"
                : $"{namePart}, Timer: {timerTimeout.TotalMilliseconds:F0} ms, Start: {startTimeout.TotalMilliseconds:F0} ms";
        });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Creating {this} ...");
        }

        period = timerTimeout;
        this.compensateForExecutionTime = compensateForExecutionTime;
        // An infinite period of -1 ms makes the timer fire only once, after startTimeout; each
        // tick schedules the next one.
        timer = new System.Threading.Timer(
            callback: OnTimerTick,
            state: default,
            dueTime: startTimeout,
            period: TimeSpan.FromMilliseconds(-1)
        );

        // Registered on Anchors so that disposal releases the timer under the gate. Setting the
        // field to null tells a callback that is already running not to re-arm it.
        Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Disposing {this} ...");
                }

                lock (gate)
                {
                    if (timer != null)
                    {
                        timer.Dispose();
                        timer = null;
                    }
                }
            })
            .AddTo(Anchors);
    }

    public string TimerName { get; }

    private void OnTimerTick(object state)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Entering timer");
            }
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer has been disposed already, no need to update the timer");
                    }
                    
                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disabling the C# Timer in {nameof(OnTimerTick)}");
                }

                // Stops the timer before emitting, so no second callback can start while
                // subscribers are still handling this value.
                timer.Change(-1, -1);
            }

            var startTimestamp = Stopwatch.GetTimestamp();

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Emitting value");
            }

            // The post-increment means the first value emitted is 0.
            subject.OnNext(counter++);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Notification has been sent");
            }

            // Stopwatch ticks divided by Frequency give the seconds that subscribers spent
            // handling the value.
            elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startTimestamp) / (float) Stopwatch.Frequency);

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer has been disposed already, no need to update the timer");
                    }
                    return;
                }

                // Example: with a period of 1000 ms and an emit that took 300 ms, compensation
                // schedules the next tick after 700 ms, and without it after 1000 ms. An emit
                // longer than the period is clamped to 0, so the next tick fires at once.
                var nextDueTime = TimeSpan.FromMilliseconds(compensateForExecutionTime ? Math.Max(0, period.TotalMilliseconds - elapsed.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Updating timer to {nextDueTime}");
                }

                // A zero period keeps the timer one-shot: it fires once more, and that callback
                // re-arms it again.
                timer.Change(nextDueTime, TimeSpan.Zero);
            }
        }
        catch (Exception e)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Invocation error", e);
            }

            // Errors from a subscriber or from Change end the stream with OnError. The timer stays
            // stopped because nothing re-arms it after this point.
            subject.OnError(e);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Exiting timer callback function, took time: {elapsed.TotalMilliseconds:F0}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Notifications run under the same gate that disposal takes, so the timer cannot be
        // disposed in the middle of a subscriber's handling.
        return this.subject.Synchronize(this.gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);

        builder.Append(this.description.Value);
    }
}
