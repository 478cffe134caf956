/*
 * Publishes a rising tick counter to subscribers from a one-shot threading timer that re-arms
 * itself after each tick, so ticks never overlap. The first tick comes after `first` and later
 * ones after `repeat`. With timerMode set, the time subscribers spent handling a tick is taken off
 * the next wait. A shared lock guards the timer against disposal, which nulls it, and also
 * serializes deliveries to subscribers.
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

internal sealed class IntervalTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(IntervalTimer).PrepareLogger();
    private readonly bool accountWorkingTime;
    private readonly object guard = new();
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly TimeSpan timerInterval;
    private readonly Lazy<string> toStringLazy;
    private long counter;
    private System.Threading.Timer timer;

    public IntervalTimer(string name, TimeSpan first, TimeSpan repeat, bool timerMode)
    {
        TimerName = name;
        toStringLazy = new Lazy<string>(() => BuildName(name, first, repeat));
        timerInterval = repeat;
        accountWorkingTime = timerMode;

        // The period is infinite, so the timer fires once; TimerTick arms it again each time.
        timer = new System.Threading.Timer(TimerTick, null, first, Timeout.InfiniteTimeSpan);

        Disposable.Create(() =>
        {
            lock (guard)
            {
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName { get; }

    private static string BuildName(string name, TimeSpan first, TimeSpan repeat)
    {
        var prefix = string.IsNullOrEmpty(name) ? name : " " + name;
        if (first == TimeSpan.Zero)
        {
            return $"Timer{prefix} @{repeat.TotalMilliseconds:F0}ms";
        }

        return $"Timer{prefix} @{first.TotalMilliseconds:F0}ms, then {repeat.TotalMilliseconds:F0}ms";
    }

    private void TimerTick(object state)
    {
        var ts = TimeSpan.Zero;
        try
        {
            lock (guard)
            {
                // Disposal sets the timer to null under the same lock, so a tick racing with it
                // stops here.
                if (timer == null)
                {
                    return;
                }

                // Disables the timer while subscribers run.
                timer.Change(-1, -1);
            }
            var timestamp = Stopwatch.GetTimestamp();
            subject.OnNext(counter++);
            ts = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - timestamp) / (float) Stopwatch.Frequency);

            lock (guard)
            {
                if (timer == null)
                {
                    return;
                }

                // With timerMode, a 1000 ms interval and 300 ms spent in OnNext give a 700 ms
                // wait; a handler slower than the interval gives 0, so the next tick fires at
                // once.
                var next = TimeSpan.FromMilliseconds(accountWorkingTime ? Math.Max(0, timerInterval.TotalMilliseconds - ts.TotalMilliseconds) : timerInterval.TotalMilliseconds);
                timer.Change(next, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            // An exception, including one thrown by a subscriber, ends the stream with OnError,
            // and the timer is not armed again.
            subject.OnError(ex);
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Deliveries take the same lock as the timer checks.
        return subject.Synchronize(guard).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(toStringLazy.Value);
    }
}
