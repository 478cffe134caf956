/*
 * Drives an observable tick counter from a System.Threading.Timer that runs as a one-shot timer
 * and is re-armed after every callback, so callbacks never overlap. Each callback pauses the timer
 * under syncRoot, pushes the next counter value to subscribers, and measures how long that took.
 * It then re-arms the timer under the lock unless disposal has nulled it. Disposal is registered
 * on Anchors and disposes the timer under the same lock, and subscribers also receive values
 * synchronized on that lock.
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

internal sealed class PeriodicTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(PeriodicTimer).PrepareLogger();
    private readonly TimeSpan interval;
    private readonly bool intervalAppliedAfterWork;
    private readonly ISubject<long> stream = new System.Reactive.Subjects.Subject<long>();
    private readonly object syncRoot = new();
    private readonly Lazy<string> toStringBuilder;
    private long counter;
    private Timer timer;

    public PeriodicTimer(string name, TimeSpan dueTime, TimeSpan interval, bool intervalAppliedAfterWork)
    {
        TimerName = name;

        toStringBuilder = new Lazy<string>(() =>
        {
            var instanceText = string.IsNullOrEmpty(name) ? name : "#" + name;
            var intervalText = dueTime == TimeSpan.Zero ? $"every {interval.TotalMilliseconds}ms" : $"in {dueTime.TotalMilliseconds}ms, every {interval.TotalMilliseconds}ms";
            return $"[timer {instanceText}, {intervalText}]";
        });

        Log.Debug($"[{this}] Creating scheduler");

        this.interval = interval;
        this.intervalAppliedAfterWork = intervalAppliedAfterWork;
        // A period of -1 ms makes the first firing a one-shot at dueTime; each later firing is
        // scheduled from the callback.
        timer = new Timer(OnTimerCallback, null, dueTime, TimeSpan.FromMilliseconds(-1));

        Disposable.Create(() =>
        {
            Log.Debug($"{this} - disposing");
            lock (syncRoot)
            {
                Log.Debug($"{this} - disposing timer {timer}");
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName { get; }

    private void OnTimerCallback(object state)
    {
        var timeSpent = TimeSpan.Zero;
        try
        {
            Log.Debug($"{this} - acquiring lock");
            lock (syncRoot)
            {
                // Null means disposal already ran, so the callback exits without emitting
                // anything.
                if (timer == null)
                {
                    Log.Debug($"{this} - aborted, timer is no longer active");
                    return;
                }

                Log.Debug($"{this} - pausing Timer");
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var startedAt = Stopwatch.GetTimestamp();

            Log.Debug($"{this} - running callback");
            stream.OnNext(counter++);
            Log.Debug($"{this} - callback completed");
            timeSpent = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startedAt) / Stopwatch.Frequency);

            lock (syncRoot)
            {
                // Disposal may have run while subscribers were handling the value, so this second
                // check stops a disposed timer from being re-armed.
                if (timer == null)
                {
                    Log.Debug($"{this} - callback in progress - aborted, timer is no longer active");
                    return;
                }

                // With a 1000ms interval and a 300ms callback, the flag set gives a 700ms delay,
                // while a 1200ms callback gives 0ms and the timer fires at once. With the flag
                // cleared, the delay is always the full 1000ms after the callback ends.
                var dueTime = TimeSpan.FromMilliseconds(intervalAppliedAfterWork
                    ? Math.Max(0, interval.TotalMilliseconds - timeSpent.TotalMilliseconds)
                    : interval.TotalMilliseconds);
                Log.Debug($"{this} - Changed internal interval to trigger in {dueTime}");
                timer.Change(dueTime, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            // After an exception the timer stays paused and the stream ends with the error, so no
            // further ticks are emitted.
            Log.Warn($"{this} - exception in Timer callback", ex);
            stream.OnError(ex);
        }
        finally
        {
            Log.Debug($"{this} - spent {timeSpent.TotalMilliseconds:F0}ms");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return stream.Synchronize(syncRoot).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder sb)
    {
        base.FormatToString(sb);
        sb.Append(toStringBuilder.Value);
    }
}
