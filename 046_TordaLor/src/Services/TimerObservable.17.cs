/*
 * Emits an increasing counter from a one-shot System.Threading.Timer that re-arms itself after
 * each tick, so ticks never overlap and the gap can exclude the subscribers' run time. One lock is
 * shared by three paths: the disposal action registered in Anchors, each OnTick, and every
 * subscription through Synchronize. Disposal sets the timer to null under that lock. OnTick checks
 * for null both before and after emitting, so no tick is emitted or scheduled once that check sees
 * disposal. An exception during a tick goes to subscribers as OnError and ends the sequence.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool subtractExecutionTime;
    private readonly ISubject<long> tick = new Subject<long>();
    private readonly object timerLock = new();

    /// <summary>
    /// The name is built only when ToString is first formatted, which keeps that cost off runs
    /// without debug logging.
    /// </summary>
    private readonly Lazy<string> formatter;
    private long counter;

    private Timer timer;

    private readonly string timerName;

    public TimerObservable([CanBeNull] string name, TimeSpan dueTime, TimeSpan period, bool subtractExecutionTime)
    {
        formatter = new Lazy<string>(() => BuildName(name, dueTime, period));
        timerName = name;
        this.period = period;
        this.subtractExecutionTime = subtractExecutionTime;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Initializing...");
        }

        Disposable
            .Create(
                () =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Disposing, acquiring lock...");
                    }

                    lock (timerLock)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[{this}] Disposing timer {timer}");
                        }

                        timer?.Dispose();
                        timer = null;
                    }
                })
            .AddTo(Anchors);
        // A period of -1 ms means Timeout.Infinite, so the timer fires once after dueTime and
        // OnTick schedules each later tick.
        timer = new Timer(OnTick, null, dueTime, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => timerName;

    private static string BuildName(string name, TimeSpan dueTime, TimeSpan period)
    {
        // With name "poll" and period 500 ms, a zero dueTime gives "Timer poll, 500ms", and a 1 s
        // dueTime gives "Timer poll, 1000ms/500ms". A null or empty name leaves just "Timer, ...".
        var prefixedName = string.IsNullOrEmpty(name) ? name : " " + name;
        return dueTime == TimeSpan.Zero
            ? $"Timer{prefixedName}, {period.TotalMilliseconds:F0}ms"
            : $"Timer{prefixedName}, {dueTime.TotalMilliseconds:F0}ms/{period.TotalMilliseconds:F0}ms";
    }

    private void OnTick([CanBeNull] object state)
    {
        var execTime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Tick...");
            }

            lock (timerLock)
            {
                // A null timer means disposal has already run, so nothing is emitted.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Tick - got disposing signal,...");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Stopping timer...");
                }

                // The timer is disarmed while subscribers run. The lock is released before
                // emitting, so disposal can still proceed during a tick.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var startedAt = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Emitting tick...");
            }

            // The counter starts at 0 and changes only here, one callback at a time.
            tick.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Tick was emitted...");
            }

            // Elapsed Stopwatch ticks divided by Frequency gives seconds.
            execTime = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startedAt) / Stopwatch.Frequency);

            lock (timerLock)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Tick - got disposing signal, nothing to do...");
                    }

                    return;
                }

                // With a period of 1000 ms and a 300 ms tick, subtracting gives 700 ms. A 1200 ms
                // tick is clamped to 0 and fires at once. Without subtracting, the wait is always
                // 1000 ms.
                var nextTick = TimeSpan.FromMilliseconds(subtractExecutionTime ? Math.Max(0, period.TotalMilliseconds - execTime.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Enabling timer, next tick: {nextTick}");
                }

                // A zero period makes the timer fire once more rather than repeat.
                timer.Change(nextTick, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Exception occured during timer event execution", ex);
            }

            // The timer is not re-armed on this path, so no further ticks follow.
            tick.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Tick execution completed, took {execTime.TotalMilliseconds:F0}ms...");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each observer's notifications are serialized on the same lock that guards the timer.
        return tick.Synchronize(timerLock).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder description)
    {
        base.FormatToString(description);
        description.Append(formatter.Value);
    }
}
