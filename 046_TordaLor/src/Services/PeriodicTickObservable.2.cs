/*
 * Publishes an increasing tick count, starting at 0, from a one-shot System.Threading.Timer that
 * is re-armed only after each tick's subscribers return, so ticks never overlap. The constructor
 * arms the first shot after the due time. Each callback disarms the timer under the lock, pushes
 * the next index, then re-arms it for the interval, optionally reduced by the time subscribers
 * took. Disposal, tied to Anchors, nulls the timer under the same lock, and the callback checks
 * for that before touching the timer.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services; 

internal sealed class PeriodicTickObservable : DisposableReactiveObject, IObservable<long> {
    private static readonly IFluentLog Log = typeof(PeriodicTickObservable).PrepareLogger();
        
    private readonly TimeSpan interval;
    private readonly bool includeExecutionTimeInInterval;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object _syncRoot = new();
    private readonly Lazy<string> stringCached;

    private long tickIndex;
    private Timer timer;
    private readonly string _timerName;
    public string TimerName => _timerName;

    public PeriodicTickObservable(string name, TimeSpan dueTime, TimeSpan interval, bool includeExecutionTimeInInterval) {
        _timerName = name;
        // The description is built once, on first use by ToString, and then reused by every log
        // line that formats this instance.
        stringCached = new Lazy<string>(
            () =>
            {
                var timerName = string.IsNullOrEmpty(name) ? name : $"anonymous-{name}";
                return dueTime == TimeSpan.Zero
                    ? $"timer(name={timerName}, interval={interval.TotalMilliseconds:0}ms)"
                    : $"timer(name={timerName}, due={dueTime.TotalMilliseconds:0}ms, interval={interval.TotalMilliseconds:0}ms)";
            });
            
        if (Log.IsDebugEnabled) Log.Debug($"[DIAG_TIMING] Creating {this}");
        this.interval = interval;
        this.includeExecutionTimeInInterval = includeExecutionTimeInInterval;
        // A period of -1 ms is Timeout.Infinite, so the timer fires once; OnTimerTick schedules
        // every later tick itself.
        timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1));
        Disposable.Create(
            () =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"[DIAG_TIMING] Disposing {this}");
                lock (_syncRoot)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[DIAG_TIMING] Disposing {this}, timer: {timer}");
                    timer?.Dispose();
                    // Clearing the field is the signal both checks in OnTimerTick look for, since
                    // a callback may already be queued when disposal runs.
                    timer = null;
                }
            }).AddTo(Anchors);
    }

    private void OnTimerTick(object state)
    {
        var onNextExecTime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"[DIAG_TIMING] Timer {this} tick started");
            lock (_syncRoot)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[DIAG_TIMING] Timer {this} cancelled handling callback, disposing");
                    return;
                }
                    
                if (Log.IsDebugEnabled) Log.Debug($"[DIAG_TIMING] Timer {this} disabling execution");
                // Disarming before OnNext keeps a slow subscriber from letting the next shot fire
                // on another thread during this tick.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
                
            var t1 = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled) Log.Debug($"[DIAG_TIMING] Timer {this} OnNext()");
            subject.OnNext(tickIndex++);
            if (Log.IsDebugEnabled) Log.Debug($"[DIAG_TIMING] Timer {this} OnNext() completed");
            // The elapsed Stopwatch ticks divided by Frequency give seconds. For example,
            // 3,000,000 ticks at 10,000,000 per second is 0.3 s, or 300 ms.
            onNextExecTime = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - t1) / Stopwatch.Frequency);
            lock (_syncRoot)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[DIAG_TIMING] Timer {this} cancelled handling callback, disposing");
                    return;
                }
                    
                // With an interval of 1000 ms and subscribers taking 300 ms, the next shot comes
                // after 700 ms. If they took 1500 ms, the delay is clamped to 0 and the tick fires
                // at once.
                var nextTickInterval = TimeSpan.FromMilliseconds(this.includeExecutionTimeInInterval
                    ? Math.Max(0, this.interval.TotalMilliseconds - onNextExecTime.TotalMilliseconds)
                    : this.interval.TotalMilliseconds);
                if (Log.IsDebugEnabled) Log.Debug($"[DIAG_TIMING] Timer {this} restarting with interval {nextTickInterval}");
                // A zero period keeps it one-shot, so the next callback again controls when the
                // tick after it happens.
                timer.Change(nextTickInterval, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled) Log.Warn($"[DIAG_TIMING] Failed to process timer {this} callback",ex);
            // The timer stays disarmed after a failure, so an error here ends the tick stream for
            // every subscriber.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"[DIAG_TIMING] Timer {this} tick ended, execution time: {onNextExecTime.TotalMilliseconds:0.00}ms");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer) {
        // Observer calls take the same lock that guards the timer, so a dispose waits until any
        // observer call in progress has returned.
        return subject.Synchronize(_syncRoot).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(stringCached.Value);
    }
}
