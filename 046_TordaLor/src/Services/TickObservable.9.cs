/*
 * Emits an increasing counter, starting at 0, from a thread-pool timer that runs one tick at a
 * time. The timer is armed for a single shot, and each callback disarms it, pushes the next value
 * to subscribers, then re-arms it for the next tick. The gate lock is shared by the callback, by
 * disposal and by subscriber delivery, so disposal waits for a delivery in progress and a disposed
 * timer is not re-armed. An exception thrown while delivering ends the sequence with OnError and
 * leaves the timer disarmed.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using log4net;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TickObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickObservable).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool softReset;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> toStringMarker;
    private long counter;

    private Timer? timer;
    private readonly string? debugId;

    public TickObservable(string? debugId, TimeSpan delay, TimeSpan period, bool softReset)
    {
        this.debugId = debugId;
        toStringMarker = new Lazy<string>(() =>
        {
            // Example: debugId "x", zero delay and a 250 ms period give "#x (step 250ms)"; the
            // text is built only when first formatted.
            var name = string.IsNullOrEmpty(debugId) ? debugId : $"#{debugId}";
            return delay == TimeSpan.Zero
                ? $"{name} (step {period.TotalMilliseconds}ms)"
                : $"{name} (delay {delay.TotalMilliseconds}ms, step {period.TotalMilliseconds}ms)";
        });

        if (Log.IsDebugEnabled) Log.Debug($"Creating timer {this}");

        // Registered with Anchors, so disposing this object disposes the timer and sets it to null
        // under the gate, which the callback checks before each arm.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled) Log.Debug($"Disposing timer {this}");
            lock (gate)
            {
                if (Log.IsDebugEnabled) Log.Debug($"Disposing timer {this}, handle: {timer}");
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
        this.period = period;
        this.softReset = softReset;
        
        // An infinite period makes this a one-shot timer; TimerCallback schedules every later tick
        // itself.
        timer = new Timer(TimerCallback, default, delay, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => debugId;

    private void TimerCallback(object? state)
    {
        var executionTime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"Triggered timer {this}");

            lock (gate)
            {
                if (timer is null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Timer {this} is disposed");
                    return;
                }
                
                if (Log.IsDebugEnabled) Log.Debug($"Disabling timer handle, {this}");
                timer.Change(-1, -1);
            }

            var startedAt = Stopwatch.GetTimestamp();

            if (Log.IsDebugEnabled) Log.Debug($"Timer {this} is about to process the subject");
            subject.OnNext(counter++);
            if (Log.IsDebugEnabled) Log.Debug($"Timer {this} processed the subject");
            // Stopwatch ticks divided by Frequency give the seconds spent delivering.
            executionTime = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startedAt) / Stopwatch.Frequency);

            lock (gate)
            {
                if (timer is null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Timer {this} is disposed");
                    return;
                }
                
                // With softReset the delivery time is subtracted from the period: a 100 ms period
                // with 30 ms of delivery waits 70 ms, and 150 ms of delivery waits 0 ms and fires
                // at once. Without softReset the wait is always the full period.
                var timeUntilNext = TimeSpan.FromMilliseconds(softReset ? Math.Max(0, period.TotalMilliseconds - executionTime.TotalMilliseconds) : period.TotalMilliseconds);

                if (Log.IsDebugEnabled) Log.Debug($"Reenabling timer {this}, retrigger after {timeUntilNext}");
                timer.Change(timeUntilNext, TimeSpan.Zero);
            }
        }
        catch (Exception e)
        {
            if (Log.IsWarnEnabled) Log.Warn($"Failed to process timer {this}", e);
            subject.OnError(e);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"Timer {this} has finished executing in {executionTime.TotalMilliseconds:0.00} ms");
        }
    }
    
    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each observer is called while holding the gate lock, the same lock that disposal and
        // re-arming use.
        return subject.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(toStringMarker.Value);
    }
}
