/*
 * Pushes an increasing counter to subscribers from a System.Threading.Timer that fires once and is
 * rearmed after each tick, so ticks never overlap. The constructor arms the first tick after
 * dueIn. Each tick pauses the timer, emits the counter, measures how long subscribers took, then
 * schedules the next tick after either the full interval or the interval minus that time. The sync
 * object is shared by the tick callback, the disposal anchor and Subscribe, so disposal, rearming
 * and observer callbacks all run under the same lock.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerWithEvent : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerWithEvent).PrepareLogger();
        
    private readonly TimeSpan timerInterval;
    private readonly bool premultiplyTimerIntervalWithLastTime;
    private readonly ISubject<long> timer = new Subject<long>();
    private readonly object sync = new object();
    private readonly Lazy<string> description;
    private long counter;
    private System.Threading.Timer timeMeter;
    private readonly string timerName;

    public TimerWithEvent(string name, TimeSpan dueIn, TimeSpan timerInterval, bool premultiplyTimerIntervalWithLastTime)
    {
        var workStartDelay = dueIn;
        var name1 = name;
        timerName = name1;
        description = new Lazy<string>(() =>
        {
            // A null or empty name is kept as it is; any other name gets the "Timer:" prefix.
            var timerName1 = string.IsNullOrEmpty(name1) ? name1 : "Timer:" + name1;

            // Example: name "x" with interval 250ms gives "Timer:x (250ms)" when dueIn is zero,
            // and "Timer:x (1000ms/250ms)" when dueIn is 1s.
            return dueIn == TimeSpan.Zero
                ? $"{timerName1} ({timerInterval.TotalMilliseconds:F0}ms)"
                : $"{timerName1} ({dueIn.TotalMilliseconds:F0}ms/{timerInterval.TotalMilliseconds:F0}ms)";
        }
        );
        // description must already be set here, because logging this calls FormatToString, which
        // reads description.Value.
        if (Log.IsDebugEnabled) Log.Debug($"Creating timer {this}");
            
        this.timerInterval = timerInterval;
        this.premultiplyTimerIntervalWithLastTime = premultiplyTimerIntervalWithLastTime;
        // A period of -1 ms turns off periodic signalling, so the timer fires once after dueIn.
        // Every later tick comes only from the Change call in InvokeSubscribers.
        timeMeter = new System.Threading.Timer(InvokeSubscribers, null, workStartDelay, TimeSpan.FromMilliseconds(-1));
        // Disposal sets timeMeter to null under sync. A tick running at the same time checks for
        // null under the same lock and returns without touching the disposed timer.
        Anchors.Add(System.Reactive.Disposables.Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled) Log.Debug($"Disposing timer {this}");
            lock (sync)
            {
                if (Log.IsDebugEnabled) Log.Debug($"Disposing timer {this}, internal object: {timeMeter}");
                if (timeMeter != null)
                {
                    timeMeter.Dispose();
                }
                timeMeter = null;
            }
        }));
    }

    public string TimerName => timerName;

    private void InvokeSubscribers(object state)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"Invoking subscribers of the timer {this}");

            lock (sync)
            {
                if (timeMeter == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Timer is already disposed {this}");
                    return;
                }
                
                if (Log.IsDebugEnabled) Log.Debug($"Pausing interval notifications {this}");
                // Pausing the timer before subscribers run keeps a slow subscriber from causing an
                // overlapping callback.
                timeMeter.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var startTimestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled) Log.Debug($"Trying to notify subscribers - {this}");
            // Emitted values run 0, 1, 2 and so on. counter is changed only here, and ticks never
            // run concurrently.
            timer.OnNext(counter++);
            if (Log.IsDebugEnabled) Log.Debug($"Subscribers notified - {this}");
            elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startTimestamp) / (double)Stopwatch.Frequency);

            lock (sync)
            {
                if (timeMeter == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Timer already disposed {this}");
                    return;
                }
                
                // Example: with a 1000ms interval and subscribers taking 300ms, premultiply gives
                // 700ms and otherwise 1000ms. If subscribers take 1200ms, Math.Max clamps the
                // delay to 0 and the next tick fires at once.
                var nextMs = premultiplyTimerIntervalWithLastTime ? Math.Max(0, timerInterval.TotalMilliseconds - elapsed.TotalMilliseconds) : timerInterval.TotalMilliseconds;
                var next = TimeSpan.FromMilliseconds(nextMs);
                if (Log.IsDebugEnabled) Log.Debug($"Next invocation will be happened in {next} - {this}");
                // A period of zero makes this a single firing again, so the next tick also rearms
                // the timer by itself.
                timeMeter.Change(next, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled) Log.Warn($"Exception in InvokeSubscribers() - {this}", ex);
            // Any exception, including one thrown by a subscriber, goes to observers as OnError.
            // The timer, paused earlier, is never rearmed.
            timer.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"Time meter iteration took {elapsed.TotalMilliseconds:F1}ms - {this}");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize takes the same sync lock as disposal, so observer callbacks and disposal
        // cannot run at the same time.
        return timer.Synchronize(sync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(description.Value);
    }
}
