/*
 * Publishes a rising tick count to observers from a one-shot System.Threading.Timer that is
 * re-armed only after each tick's subscribers return. The constructor arms the first tick at
 * dueTime, and HandleTimerTick then stops the timer under the lock, pushes the count, times the
 * push and re-arms the timer. With skipElapsedExecution the next delay is shortened by the time
 * that push took. Disposal nulls the timer under the same lock, and each tick checks for null
 * before stopping the timer and before re-arming it.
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

internal sealed class TimerObservable : DisposableReactiveObject, System.IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan interval;
    private readonly bool isSkipElapsedExecution;
    private readonly ISubject<long> timerSubject;
    /// <summary>
    /// This one gate guards the timer field and also serializes delivery to subscribers through
    /// Synchronize.
    /// </summary>
    private readonly object sync;
    private readonly Lazy<string> toStringPart;
    private long tickCount;
    private Timer timer;
    private readonly string timerName;

    public TimerObservable(string name, TimeSpan dueTime, TimeSpan period, bool skipElapsedExecution)
    {
        timerSubject = new Subject<long>();
        sync = new();
        timerName = name;
        toStringPart = new Lazy<string>(() => BuildDisplayName(name, dueTime, period));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Creating {this}");
        }
        interval = period;
        isSkipElapsedExecution = skipElapsedExecution;
        // A period of -1 ms (infinite) makes the timer fire once; HandleTimerTick schedules every
        // later tick itself.
        timer = new Timer(HandleTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1));
        // Registers timer disposal with Anchors, so disposing this object stops and releases the
        // timer.
        Disposable.Create(DisposeTimer).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private static string BuildDisplayName(string timerName, TimeSpan dueTime, TimeSpan interval)
    {
        // A null or empty name is appended as is, adding nothing; otherwise it becomes " #name".
        // For example, name "poll" with a zero due time and a 500 ms period gives "TimeoutElement
        // #poll [period: 500 ms]".
        var namePart = string.IsNullOrEmpty(timerName) ? timerName : " #" + timerName;
        return dueTime == TimeSpan.Zero
            ? $"TimeoutElement{namePart} [period: {interval.TotalMilliseconds} ms]"
            : $"TimeoutElement{namePart} [delay: {dueTime.TotalMilliseconds} ms, period: {interval.TotalMilliseconds} ms]";
    }

    private void HandleTimerTick(object state)
    {
        var elapsed = TimeSpan.Zero;
        long startTimestamp;
        try
        {
            if (Log.IsDebugEnabled) 
            {
                Log.Debug($"Execution of timer {this} elapsed");
            }
            lock (sync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Execution of timer {this}, timer may be disposed");
                    }
                    return;
                }

                if (Log.IsDebugEnabled) 
                {
                    Log.Debug($"Execution of timer {this}, reset timer");
                }
                // Stops the timer before the push, so a slow subscriber cannot cause a second
                // overlapping tick.
                timer.Change(-1, -1);
            }

            startTimestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled) 
            {
                Log.Debug($"Execution of timer {this}, pushing execution event");
            }
            // The first value pushed is 0.
            timerSubject.OnNext(tickCount++);
            if (Log.IsDebugEnabled) 
            {
                Log.Debug($"Execution of timer {this}, pushing done");
            }

            // Converts the Stopwatch tick difference to seconds by dividing by
            // Stopwatch.Frequency.
            elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startTimestamp) / (float)Stopwatch.Frequency);
            lock (sync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Execution of timer {this}, timer may be disposed");
                    }
                    return;
                }
                // With skipping, a 1000 ms period and a 300 ms push give a 700 ms delay, and a
                // 1200 ms push is clamped to 0. Without skipping, the delay is always the full
                // 1000 ms.
                var nextDelay = TimeSpan.FromMilliseconds(isSkipElapsedExecution ? Math.Max(0, interval.TotalMilliseconds - elapsed.TotalMilliseconds) : interval.TotalMilliseconds);

                if (Log.IsDebugEnabled) {
                    Log.Debug($"Execution of timer {this}, set next timer interval to {nextDelay}");
                }
                // A zero period keeps the timer one-shot again until the next tick re-arms it.
                timer.Change(nextDelay, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"Execution of timer {this} elpased with error", ex);
            }
            // An exception from a subscriber or the timer skips the re-arm step, so the timer
            // stays stopped and observers get OnError.
            timerSubject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled) 
            {
                Log.Debug($"Execution of timer {this} elapsed: {elapsed.TotalMilliseconds}ms");
            }
        }
    }

    public IDisposable Subscribe(System.IObserver<long> observer)
    {
        // Synchronize makes each subscriber's notifications run while holding sync.
        return timerSubject.Synchronize(sync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(toStringPart.Value);
    }

    private void DisposeTimer()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Disposing timer {this}");
        }
        lock (sync)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Disposing timer {this}, timer: {timer}");
            }
            timer?.Dispose();
            // Setting the field to null is the signal that HandleTimerTick checks so it does not
            // touch or re-arm a disposed timer.
            timer = null;
        }
    }
}
