/*
 * Raises a rising tick count to subscribers from a System.Threading.Timer that is used one shot at
 * a time. Each callback stops the timer, publishes the next count through a subject and then
 * re-arms the timer for the next tick. Ticks therefore never overlap. One lock object guards the
 * timer field. The callback, the disposal action and subscriber notifications all share it, so a
 * disposed timer leads to an early exit instead of a restart.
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

internal sealed class TimerImpl : DisposableReactiveObject, IObservable<long>
{
    private readonly TimeSpan busInterval;
    private readonly bool considerTickDuration;

    private static readonly IFluentLog Log = typeof(TimerImpl).PrepareLogger();

    private readonly ISubject<long> eventsSubject;
    private readonly object originalLockObject;
    private readonly Lazy<string> stringValue;
    private long tickCount;
    private Timer timer;
    private readonly string timerName;

    public TimerImpl(string name, TimeSpan initialDueTime, TimeSpan interval, bool considerTickDuration)
    {
        eventsSubject = new Subject<long>();
        originalLockObject = new object();

        timerName = name;

        stringValue = new Lazy<string>(() =>
        {
            // An empty or null name is used as is, while "x" becomes "Name: x". The due time is
            // shown only when it is not zero.
            var actualName = string.IsNullOrEmpty(name) ? name : $"Name: {name}";
            return initialDueTime == TimeSpan.Zero
                ? $"[{actualName}, Interval: {interval.TotalMilliseconds:G0}ms]"
                : $"[{actualName}, InitialDueTime: {initialDueTime.TotalMilliseconds:G0}ms, Interval: {interval.TotalMilliseconds:G0}ms]";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Instantiating timer {this}");
        }

        busInterval = interval;

        // The action is registered in Anchors. It disposes the timer and nulls the field under the
        // lock, and the callback checks that field before each stop and each restart.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Disposing timer {this}");
            }

            lock (originalLockObject)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Disposing timer {this}, timer: {this.timer}");
                }

                this.timer?.Dispose();
                this.timer = null;
            }
        }).AddTo(Anchors);

        this.considerTickDuration = considerTickDuration;
        
        // A period of -1 ms means Timeout.Infinite, so the first tick fires once after
        // initialDueTime. Later ticks are scheduled by the callback itself.
        timer = new Timer(TimerCallback, null, initialDueTime, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => timerName;

    private void TimerCallback(object state)
    {
        // The value stays zero when the callback exits early, so the finally log reports 0.0000ms.
        var lastStopwatch = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Table '{this}' - beginning lock on itself to stop timer");
            }

            lock (originalLockObject)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Table timer event {this} - early exit because timer is no more active");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Table timer event {this} stopping the timer");
                }

                // The timer is stopped before OnNext so that a slow subscriber cannot let another
                // callback start in parallel.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var stopwatch = Stopwatch.GetTimestamp();

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Table timer event {this}, OnNext...");
            }

            // The post-increment publishes the old value, so the first tick is 0, then 1, and so
            // on.
            eventsSubject.OnNext(tickCount++);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Table timer event {this}, OnNext done, restarting...");
            }

            // The elapsed Stopwatch ticks are divided by Frequency to get seconds.
            lastStopwatch = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - stopwatch) / Stopwatch.Frequency);
            lock (originalLockObject)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Table timer event {this} - early exit because timer is no more active");
                    }

                    return;
                }

                // With considerTickDuration, the time spent in OnNext is taken off the interval.
                // For a 100ms interval, a 30ms tick gives a 70ms delay, and a 150ms tick is
                // clamped to 0. Without it, the full 100ms is always waited.
                var nextDelay = TimeSpan.FromMilliseconds(considerTickDuration ? Math.Max(0, busInterval.TotalMilliseconds - lastStopwatch.TotalMilliseconds) : busInterval.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Table timer event {this}, restarting the timer after {nextDelay}");
                }

                // A period of zero makes this a single shot again, so only the next callback
                // re-arms the timer.
                timer.Change(nextDelay, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"Table '{this}' - unhandled exception", ex);
            }

            // A throw skips the restart step, so the timer stays stopped and subscribers get the
            // error.
            eventsSubject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Table '{this}' - finally block completed in {lastStopwatch.TotalMilliseconds:0.0000}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize delivers each notification while holding the same lock as disposal, so
        // disposal waits for a notification in progress.
        return eventsSubject.Synchronize(originalLockObject).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder stringBuilder)
    {
        base.FormatToString(stringBuilder);
        stringBuilder.Append(stringValue.Value);
    }
}
