/*
 * Emits a rising tick count to subscribers from a System.Threading.Timer that fires once and is
 * re-armed after each tick, rather than running periodically, so ticks never overlap. Each
 * callback disables the timer under timerLock and pushes the count through the subject outside
 * that lock. It then re-arms the timer unless disposal has nulled it in between. An exception
 * during a tick is forwarded to subscribers as OnError and leaves the timer disarmed.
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
    private readonly TimeSpan interval;
    /// <summary>
    /// When true, the time subscribers spend on a tick is subtracted from the next delay so ticks
    /// keep roughly to the interval; when false, the full interval is waited after processing ends.
    /// </summary>
    private readonly bool firedProcessingMode;
    private readonly ISubject<long> tickFiredSubject = new Subject<long>();
    private readonly object timerLock = new();
    private readonly Lazy<string> toStringLazy;
    private long counter;
    private Timer timer;
    private readonly string timerName;

    public TimerObservable(string timerName, TimeSpan dueTime, TimeSpan interval, bool firedProcessingMode)
    {
        this.timerName = timerName;
            
        // Describes the timer for ToString: a zero dueTime shows the interval and processing mode,
        // TimeSpan.MaxValue shows N/A, and a nonzero due time with a zero interval reads as not
        // started.
        string generateName()
        {
            var result = string.IsNullOrEmpty(timerName) ? timerName : $"[{timerName}]";
            if (dueTime != TimeSpan.Zero)
            {
                var dueTimeString = dueTime == TimeSpan.MaxValue ? "N/A" : $"{dueTime.TotalMilliseconds:0.0}ms";
                if (interval == TimeSpan.Zero)
                {
                    return $"{result} Not Started; DueTime: {dueTimeString}";
                }
                return $"{result} Tick: {interval.TotalMilliseconds:0.0}ms; DueTime: {dueTimeString}";
            }
            return $"{result} Tick: {interval.TotalMilliseconds:0.0}ms; InProcess: {firedProcessingMode}";
        }
        // Must be set before the debug line below, because formatting this instance reads
        // toStringLazy.
        toStringLazy = new Lazy<string>(generateName);
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Creating timer - {this}");
        }
            
        this.interval = interval;
        this.firedProcessingMode = firedProcessingMode;
        // A period of -1 makes the timer fire only once after dueTime; PerformTick schedules every
        // later tick itself.
        timer = new Timer(PerformTick, null, dueTime, TimeSpan.FromMilliseconds(-1));
        Disposable
            .Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Disposing instance of timer - {this}, timer: {timer}");
                }
                lock (timerLock)
                {
                    timer?.Dispose();
                    timer = null;
                }
            })
            .AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void PerformTick(object state)
    {
        var executionTime = TimeSpan.Zero;

        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Acquiring lock");
            }
            lock (timerLock)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer was disposed already");
                    }
                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disabling timer");
                }
                // Disable it until processing is completed
                timer.Change(-1, -1);
            }
            var timeBeforeExecution = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Releasing lock; Emitting tick event");
            }
            // counter is incremented outside the lock, and ticks cannot run concurrently because
            // the timer stays disabled until it is re-armed below.
            tickFiredSubject.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Tick event emited");
            }
            executionTime = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timeBeforeExecution) /
                                                 Stopwatch.Frequency);
            lock (timerLock)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer has already been disposed");
                    }
                    return;
                }

                // Example in fired-processing mode: an interval of 1000ms with 300ms spent in
                // subscribers gives a 700ms delay, while 1200ms spent is clamped to 0, so the next
                // tick fires at once.
                var tickOffset = firedProcessingMode ? Math.Max(0, interval.TotalMilliseconds - executionTime.TotalMilliseconds) : interval.TotalMilliseconds;
                var nextTick = TimeSpan.FromMilliseconds(tickOffset);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Reenabling timer, dueTime: {nextTick}");
                }
                // A zero period keeps the timer one-shot, so the next tick again passes through
                // this method.
                timer.Change(nextTick, TimeSpan.Zero);
            }
        }
        catch (Exception e)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Error detected during tick event", e);
            }
            tickFiredSubject.OnError(e);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] finished processing tick; execution time: {executionTime.TotalMilliseconds:0.0}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Observers run while holding timerLock, the same lock used by disposal and rescheduling,
        // so disposal waits until a running handler returns.
        return tickFiredSubject.Synchronize(timerLock).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder stringBuilder)
    {
        base.FormatToString(stringBuilder);
        stringBuilder.Append(toStringLazy.Value);
    }
}
