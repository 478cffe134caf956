/*
 * Publishes an incrementing long counter to subscribers from a one-shot System.Threading.Timer
 * that is re-armed only after each tick's subscribers have returned, so ticks never overlap. The
 * constructor starts the timer after the given delay; ProcessTimer disarms it under the lock,
 * publishes, measures how long publishing took and re-arms it with either the full period or the
 * period minus that time. Disposal through Anchors nulls the timer under the same lock, and
 * ProcessTimer checks for null before and after publishing, so a tick in flight stops without
 * re-arming.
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

internal sealed class TickObservable : DisposableReactiveObject, IObservable<Int64>
{
    private static readonly IFluentLog Log = typeof(TickObservable).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool isCompensateTimings;
    /// <summary>
    /// Shared by all subscribers; an error pushed into it ends the stream for all of them.
    /// </summary>
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object sync = new();
    private readonly Lazy<string> toStringValue;

    /// <summary>
    /// Starts at 0, so the first tick emits 0; only ProcessTimer changes it, and ticks never run
    /// concurrently.
    /// </summary>
    private long counter;
    private Timer? backingTimer;

    public TickObservable(string? name, TimeSpan delay, TimeSpan period, bool isCompensateTimings)
    {
        toStringValue = new Lazy<string>(() =>
        {
            var n = string.IsNullOrEmpty(name) ? name : $" (name:{name}";
            if (delay != TimeSpan.Zero)
            {
                return $"TimerService{n} (delay:{delay.TotalMilliseconds:F0}ms, period:{period.TotalMilliseconds:F0}ms)";
            }

            return $"TimerService{n} (period:{period.TotalMilliseconds:F0}ms)";
        });
        TimerName = name;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[TimerService_{this}] Construction");
        }

        this.period = period;
        this.isCompensateTimings = isCompensateTimings;

        // A -1 ms period makes the timer fire once; ProcessTimer sets each following due time
        // itself.
        backingTimer = new Timer(ProcessTimer, null, delay, TimeSpan.FromMilliseconds(-1));
        
        Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[TimerService_{this}] Disposing");
                }
                lock (sync)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[TimerService_{this}] Disposing, timer:{backingTimer}");
                    }
                    backingTimer?.Dispose();
                    backingTimer = null;
                }
            })
            .AddTo(Anchors);
    }

    public string TimerName { get; }

    private void ProcessTimer(object? state)
    {
        var dt = TimeSpan.Zero;

        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TimerService_{this}] Start processing tick");
            }
            
 
            // Checking under the lock that disposal also takes prevents touching a disposed timer.
            lock (sync)
            {
                if (backingTimer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[TimerService_{this}] Timer was disposed, skipping tick");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[TimerService_{this}] Disabling the timer");
                }

                // disable the timer, to ensure tick calls are not ticking too often 
                backingTimer.Change(-1, -1);
            }

            var stamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TimerService_{this}] Notifying about timer tick");
            }
            subject.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TimerService_{this}] Notified about timer tick");
            }
            // Stopwatch ticks divided by Stopwatch.Frequency give the seconds spent in
            // subscribers.
            dt = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - stamp) / Stopwatch.Frequency);
            
            lock (sync)
            {
                if (backingTimer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[TimerService_{this}] Timer was disposed, skipping tick");
                    }

                    return;
                }

                // With compensation, period 1000 ms and dt 300 ms give 700 ms; dt 1200 ms clamps
                // to 0 so the next tick is due at once. Without it the full 1000 ms is used.
                var actualPeriod = TimeSpan.FromMilliseconds(isCompensateTimings ? Math.Max(0, (period.TotalMilliseconds - dt.TotalMilliseconds)) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[TimerService_{this}] Arming the timer, period: {actualPeriod}");
                }
                // arm the timer after the callback processing
                backingTimer.Change(actualPeriod, TimeSpan.Zero);
                
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[TimerService_{this}] Processing callback has thrown an exception", ex);
            }
            // If the timer was already disarmed, a throwing subscriber skips the re-arm, so after
            // OnError no further ticks arrive.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TimerService_{this}] Processing tick has finished, dt: {dt.TotalMilliseconds:F0}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Delivery to this observer takes the same lock as the timer bookkeeping, serializing
        // notifications with disarm, re-arm and disposal.
        return subject.Synchronize(sync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder output)
    {
        base.FormatToString(output);
            
        // The description is built once on first use and reused in every log line.
        output.Append(toStringValue.Value);
    }
}
